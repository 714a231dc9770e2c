/*
 * Keeps JSON text in the vault's named value storage under the system admin configuration type,
 * grouped by a caller-given namespace. Store methods read a file, parse it as JSON and save its
 * raw text under one key; read methods fetch the text for a key and either parse it or return it
 * as is. Each write fetches the namespace's collection, sets one key and writes the collection
 * back.
 */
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
            // The raw file text is what gets stored, so its formatting is kept; the parsed object
            // only supplies the key and the return value.
            dynamic values = JsonConvert.DeserializeObject<dynamic>(contents);
            // The storage key is the top-level ID field of the parsed JSON.
            string key = values.ID;

            // The whole namespace collection is fetched so that writing it back keeps the other
            // keys alongside the new one.
            NamedValues namedValues = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace);

            namedValues.set_Value(key, contents);

            vault.NamedValueStorageOperations.SetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace, namedValues);
            return values;
        }
            
        public static object StoreFileToNamedValueStorageWithKey(Vault vault, string filepath, string nspace, string key)
        {
            string contents = File.ReadAllText(filepath);
            dynamic values = JsonConvert.DeserializeObject<dynamic>(contents);

            NamedValues namedValues = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace);

            namedValues.set_Value(key, contents);

            vault.NamedValueStorageOperations.SetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace, namedValues);
            return values;
        }

        public static object ReadNamedValuesJSONFromStorage(Vault vault, string nspace, string key)
        {
            string contents = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace)
                .get_Value(key).ToString();

            // An empty stored string is replaced with an empty JSON object so the parse yields an
            // object with no fields.
            if(contents.Length==0)
            {
                contents = "{ }";
            }

            dynamic values = JsonConvert.DeserializeObject<dynamic>(contents);
            return values;
        }

        public static string ReadNamedValuesKeyFromStorage(Vault vault, string nspace, string key)
        {
            // Same lookup as above, but the text is returned without parsing or empty-string
            // handling.
            string contents = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace)
                .get_Value(key).ToString();

            return contents;
        }

        public static void WriteNamedValuesToStorage(Vault vault, string nspace, string key, string value)
        {
            NamedValues namedValues = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace);

            namedValues.set_Value(key, value);

            vault.NamedValueStorageOperations.SetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace, namedValues);

            return;
        }

        public static void RemoveNamedValuesFromStorage(Vault vault, Strings keys , string nspace)
        {
            vault.NamedValueStorageOperations.RemoveNamedValues(MFNamedValueType.MFSystemAdminConfiguration, nspace, keys);
            return;
        }
    }
}
