/*
 * Turns a configuration identifier into vault metadata for object types and property definitions.
 * Each resolver tries the GUID first, then a non-empty alias, then the plain numeric ID, so a GUID
 * wins even when an alias or ID is also set.
 */
using VAFConfiguration = MFiles.VAF.Configuration;
using MFilesAPI;
using System;

namespace RensaZo.Util {
    class MFConfiguration {
        public static ObjTypeAdmin ResolveObjTypeAdmin(Vault vault, VAFConfiguration.MFIdentifier identifier) {
            if (identifier.IsGuid) {
                int objectId = vault.ObjectTypeOperations.GetObjectTypeIDByGUID(identifier.Guid);
                // A negative ID from the lookup yields null instead of an admin object, so callers
                // must check for null.
                return objectId < 0 ? null : vault.ObjectTypeOperations.GetObjectTypeAdmin(objectId);
            }
            else if (identifier.Alias.Length > 0) {
                int objectId = vault.ObjectTypeOperations.GetObjectTypeIDByAlias(identifier.Alias);
                return objectId < 0 ? null : vault.ObjectTypeOperations.GetObjectTypeAdmin(objectId);
            }
            else {
                // With neither a GUID nor an alias, the stored ID is used directly; for example,
                // an ID of -1 returns null.
                return identifier.ID < 0 ? null : vault.ObjectTypeOperations.GetObjectTypeAdmin(identifier.ID);
            }
        }

        public static PropertyDefAdmin ResolvePDefAdmin(Vault vault, VAFConfiguration.MFIdentifier identifier) {
            if (identifier.IsGuid) {
                int propertyId = vault.PropertyDefOperations.GetPropertyDefIDByGUID(identifier.Guid);
                return propertyId < 0 ? null : vault.PropertyDefOperations.GetPropertyDefAdmin(propertyId);
            }
            else if (identifier.Alias.Length > 0) {
                int propertyId = vault.PropertyDefOperations.GetPropertyDefIDByAlias(identifier.Alias);
                return propertyId < 0 ? null : vault.PropertyDefOperations.GetPropertyDefAdmin(propertyId);
            }
            else {
                return identifier.ID < 0 ? null : vault.PropertyDefOperations.GetPropertyDefAdmin(identifier.ID);
            }
        }

        /// <summary>
        /// Unlike the admin resolvers, this returns whatever ID the lookup gives, negative values
        /// included, so callers must check the sign themselves.
        /// </summary>
        public static int ResolvePDefID(Vault vault, VAFConfiguration.MFIdentifier identifier) {
            if (identifier.IsGuid) {
                return vault.PropertyDefOperations.GetPropertyDefIDByGUID(identifier.Guid);
            }
            else if (identifier.Alias.Length > 0) {
                return vault.PropertyDefOperations.GetPropertyDefIDByAlias(identifier.Alias);
            }
            else {
                return identifier.ID;
            }
        }

    }

    class MFLookupValueOps {

    }
}
