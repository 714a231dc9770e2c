/*
 * Reads and removes property definitions through the vault's admin operations, logging failures
 * and returning null instead of throwing. It also holds the system property ID limit that
 * MFObjectOps uses to protect system properties.
 */
using System;
using MFiles.VAF.Configuration.Logging;
using MFilesAPI;

namespace RensaZo.Util
{
    class MFPropertyOps
    {
        /// <summary>
        /// Property definition IDs at or below this are treated as system properties and are not
        /// removed or copied by the class helpers.
        /// </summary>
        public const int MAX_MFSYSTEMPROPERTY_IDX = 200;
        
        public static PropertyDefAdmin GetPropertyDefAdmin(ILogger logger, Vault vault, int propDef)
        {
            try
            {
                return vault.PropertyDefOperations.GetPropertyDefAdmin(propDef);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return null;
        }

        // This removes a property based on the alias.

        public static PropertyDefAdmin RemovePropertyDefByAlias(ILogger logger, Vault vault, string alias)
        {

            int pdid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(alias);
            // Only positive IDs are looked up; otherwise, or when fetching or removal fails, null
            // is returned.
            if (pdid > 0)
            {
                try
                {
                    // The admin object is fetched before removal so it can be returned to the
                    // caller.
                    var pda = vault.PropertyDefOperations.GetPropertyDefAdmin(pdid);
                    vault.PropertyDefOperations.RemovePropertyDefAdmin(pda.PropertyDef.ID, false, 0, false, true);
                    return pda;
                }
                catch (Exception ex){
                    logger.Error(ex);
                }
            }
            return null;
        }

        public static void RemovePropertyDef(ILogger logger, Vault vault, PropertyDefAdmin pda)
        {
            if(pda == null) return;
            try
            {
                vault.PropertyDefOperations.RemovePropertyDefAdmin(pda.PropertyDef.ID, false, 0, false, true);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
    }
}
