using System.IO;
using Newtonsoft.Json;
using MFilesAPI;

namespace RensaZo.Util
{
    static class MFNamedValueOps
    {
        public static object StoreFileToNamedValueStorage(Vault vault, string filepath, string nspace)
        {
            string contents = File.ReadAllText(filepath);
            dynamic values = JsonConvert.DeserializeObject<dynamic>(contents);
            string key = values.ID;

            NamedValues timestamps = ((vault.NamedValueStorageOperations) as
                                      IVaultNamedValueStorageOperations).GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace);

            timestamps.set_Value(key, contents);

            (vault.NamedValueStorageOperations as
                IVaultNamedValueStorageOperations).SetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace, timestamps);
            return values;
        }
            
        public static object StoreFileToNamedValueStorageWithKey(Vault vault, string filepath, string nspace, string key)
        {
            string contents = File.ReadAllText(filepath);
            dynamic values = JsonConvert.DeserializeObject<dynamic>(contents);

            NamedValues timestamps = ((vault.NamedValueStorageOperations) as
                                      IVaultNamedValueStorageOperations).GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace);

            timestamps.set_Value(key, contents);

            (vault.NamedValueStorageOperations as
                IVaultNamedValueStorageOperations).SetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace, timestamps);
            return values;
        }

        public static object ReadNamedValuesJSONFromStorage(Vault vault, string nspace, string key)
        {
            string contents = (((vault.NamedValueStorageOperations) as
                                      IVaultNamedValueStorageOperations).GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace)
                .get_Value(key)).ToString();

            if(contents.Length==0)
            {
                contents = "{ }";
            }

            dynamic values = JsonConvert.DeserializeObject<dynamic>(contents);
            return values;
        }

        public static string ReadNamedValuesKeyFromStorage(Vault vault, string nspace, string key)
        {
            string contents = (((vault.NamedValueStorageOperations) as
                                      IVaultNamedValueStorageOperations).GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace)
                .get_Value(key)).ToString();

            return contents;
        }

        public static void WriteNamedValuesToStorage(Vault vault, string nspace, string key, string value)
        {
            NamedValues timestamps = ((vault.NamedValueStorageOperations) as
                                      IVaultNamedValueStorageOperations).GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace);

            timestamps.set_Value(key, value);

            (vault.NamedValueStorageOperations as
                IVaultNamedValueStorageOperations).SetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace, timestamps);

            return;
        }

        public static void RemoveNamedValuesFromStorage(Vault vault, Strings keys , string nspace)
        {
            (vault.NamedValueStorageOperations as
                IVaultNamedValueStorageOperations).RemoveNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace, keys);
            return;
        }
    }
}
