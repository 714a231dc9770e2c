/*
 * Takes a JSON array of slash-separated keys, turns each into an object version plus a property ID
 * and index, and returns a JSON object mapping each key to the result of DownloadFileAsDataURI or
 * "#error#".
 */
using MFilesAPI;
using MFiles.VAF;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.AdminConfigurations;
using MFiles.VAF.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Configuration;
using System;

namespace RensaZo
{
    /// <summary>
    /// Represents the vault application.
    /// </summary>
    public partial class VaultApplication : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {
        [VaultExtensionMethod("RensaZo.UI.GetMFObjectFiledataOfMultiple",RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string GetMFObjectFiledataOfMultiple(EventHandlerEnvironment env)
        {
            var result = new JObject();
            try
            {
                // A non-array input or a non-string entry throws at runtime and goes to the outer
                // catch.
                var keys = JsonConvert.DeserializeObject<dynamic>(env.Input);
                for (int i = 0; i < keys.Count; i++)
                {
                    string key = keys[i];

                    // For example, "0/123/4/0/1" gives type 0, ID 123, version 4, property 0 and
                    // index 1. Fewer than five parts or a non-number throws outside the inner try
                    // and ends the whole loop.
                    var parts = key.Split('/');
                    int type = int.Parse(parts[0]);
                    int id = int.Parse(parts[1]);
                    int version = int.Parse(parts[2]);
                    int propertyId = int.Parse(parts[3]);
                    int index = int.Parse(parts[4]);
                    var objVer = new ObjVer() {Type = type, ID = id, Version = version};
                    try
                    {
                        // A duplicate key overwrites its earlier entry.
                        result[key] = env.Vault.ObjectFileOperations.DownloadFileAsDataURI(objVer, propertyId,index);
                    }
                    catch (Exception)
                    {
                        result[key] = "#error#";
                    }
                }
            }
            catch (Exception e)
            {
                // After logging, keys filled before the failure are still returned, so bad input
                // yields "{}".
                Logger.Error(e);
            }

            return JsonConvert.SerializeObject(result);
        }
    }
}
