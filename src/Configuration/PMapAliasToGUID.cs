/*
 * Keeps a per-vault cache that maps aliases to GUIDs for value lists, property definitions, object
 * types, classes and views, and uses it to turn aliases or identifiers into vault IDs and admin
 * objects. ReadFromNamedValues loads five JSON sections from vault named-value storage into one
 * dynamic JObject, the Add, Remove and Find helpers edit or query one section of it, and
 * StoreToNamedValues writes all five sections back. The Resolve methods check the cache first and
 * may fall back to a vault lookup by alias. Changes made to the cache, including removals during
 * resolution, persist only if the caller later passes the same object to StoreToNamedValues.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Configuration;

namespace RensaZo.Configuration
{
    public static class PMapAliasToGUID
    {
        /// <summary>
        /// Named-value namespace shared by reading and storing, so both operate on the same set of
        /// five keys.
        /// </summary>
        private const string NAMESPACE = "RensaZo-AliasToGUID";

        //Named Values
        public static dynamic ReadFromNamedValues(MFilesAPI.Vault vault)
        {
            //Get NV
            MFilesAPI.NamedValues nv = vault.NamedValueStorageOperations.GetNamedValues(MFilesAPI.MFNamedValueType.MFConfigurationValue, NAMESPACE);


            //Read NV back in to the data structures
            dynamic data = new JObject();

            //Value List and Property Definitions
            data.ValueList = JsonConvert.DeserializeObject(nv["ValueList"].ToString());
            // Each section is stored as its own JSON string under a fixed key, and the same five
            // key names are written back in StoreToNamedValues.
            data.PropertyDef = JsonConvert.DeserializeObject(nv["PropertyDef"].ToString());

            //Class and Type
            data.ObjectType = JsonConvert.DeserializeObject(nv["ObjectType"].ToString());
            data.ObjectClass = JsonConvert.DeserializeObject(nv["ObjectClass"].ToString());

            //View Settings
            data.View = JsonConvert.DeserializeObject(nv["View"].ToString());

            //Creation
            if(data.ValueList == null)
            {
               // A section that deserialized to null is replaced with an empty object, so the
               // later indexer, Remove and Find calls on that section have an object to work on.
               data.ValueList = new JObject();
            }

            if (data.PropertyDef == null)
            {
               data.PropertyDef = new JObject();
            }

            if (data.ObjectType == null)
            {
               data.ObjectType = new JObject();
            }
                
            if (data.ObjectClass == null)
            {
               data.ObjectClass = new JObject();
            }

            if (data.View == null)
            {
               data.View = new JObject();
            }

            return data;
        }
        /// <summary>
        /// Expects an object shaped like the result of ReadFromNamedValues, with all five sections
        /// present, since each one is serialized and written unconditionally.
        /// </summary>
        public static void StoreToNamedValues(MFilesAPI.Vault vault, dynamic entries)
        {
            //Get NV
            MFilesAPI.NamedValues nv = vault.NamedValueStorageOperations.GetNamedValues(MFilesAPI.MFNamedValueType.MFConfigurationValue, NAMESPACE);
            
            //Store back to NV
            nv["ValueList"] = JsonConvert.SerializeObject(entries.ValueList, Newtonsoft.Json.Formatting.Indented);
            nv["PropertyDef"] = JsonConvert.SerializeObject(entries.PropertyDef, Newtonsoft.Json.Formatting.Indented);

            nv["ObjectType"] = JsonConvert.SerializeObject(entries.ObjectType, Newtonsoft.Json.Formatting.Indented);
            nv["ObjectClass"] = JsonConvert.SerializeObject(entries.ObjectClass, Newtonsoft.Json.Formatting.Indented);
            nv["View"] = JsonConvert.SerializeObject(entries.View, Newtonsoft.Json.Formatting.Indented);
            
            // The assignments above change only the local NamedValues object, and nothing reaches
            // the vault until this call stores it under the namespace.
            vault.NamedValueStorageOperations.SetNamedValues(MFilesAPI.MFNamedValueType.MFConfigurationValue, NAMESPACE, nv);

        }

        //Helpers for the dynamic callbacks
        public static void AddValueList(dynamic entries, string alias, string guid)
        {
            // Indexer assignment overwrites any GUID already stored for the alias, so adding a
            // duplicate alias replaces the earlier mapping.
            entries.ValueList[alias] = guid;
        }
        public static void RemoveValueList(dynamic entries, string alias)
        {
            // Removing an alias that is not present leaves the section unchanged.
            entries.ValueList.Remove(alias);
        }
        public static string FindValueListGUID(dynamic entries, string alias)
        {
            // An alias that is not present yields null, and the Resolve methods test for that null
            // to decide whether the cache holds the alias.
            return (string)entries.ValueList[alias];
        }
        /// <summary>
        /// Consults only the cache and has no vault lookup by alias, so an uncached alias always
        /// gives -1.
        /// </summary>
        public static int ResolveValueListIDByAlias(MFilesAPI.Vault vault, dynamic entries, string alias, bool remove)
        {
            //Try cached
            string guid = FindValueListGUID(entries, alias);
            if (guid != null)
            {
                // The entry is removed before the vault is asked for the ID, so it is gone even if
                // that lookup does not succeed.
                if (remove)
                    RemoveValueList(entries, alias);
                return vault.ValueListOperations.GetValueListIDByGUID(guid);
            }

            return -1;
        }

        //PropertyDef
        public static void AddPropertyDef(dynamic entries, string alias, string guid)
        {
            entries.PropertyDef[alias] = guid;
        }
        public static void RemovePropertyDef(dynamic entries, string alias)
        {
            entries.PropertyDef.Remove(alias);
        }
        public static string FindPropertyDefGUID(dynamic entries, string alias)
        {
            return (string)entries.PropertyDef[alias];
        }
        /// <summary>
        /// Resolution order is cached GUID first, then a vault lookup by alias only when
        /// lookupVault is true, otherwise -1.
        /// </summary>
        public static int ResolvePropertyDefIDByAlias(MFilesAPI.Vault vault, dynamic entries, string alias, bool lookupVault, bool remove)
        {
            //Try cached
            string guid = FindPropertyDefGUID(entries, alias);
            if (guid != null)
            {
                if (remove)
                    RemovePropertyDef(entries, alias);
                return vault.PropertyDefOperations.GetPropertyDefIDByGUID(guid);
            }
            
            //optionally look it up
            if (!lookupVault)
                return -1;
            
            return vault.PropertyDefOperations.GetPropertyDefIDByAlias(alias);
        }
        public static MFilesAPI.PropertyDefAdmin ResolvePropertyDefAdminByAlias(MFilesAPI.Vault vault, dynamic entries, string alias, bool lookupVault, bool remove)
        {
            int id = ResolvePropertyDefIDByAlias(vault, entries, alias, lookupVault, remove);
            // Any negative ID, whether from a missing cache entry or from the vault, produces
            // null, and no admin lookup is made.
            if (id >= 0)
            {
                return vault.PropertyDefOperations.GetPropertyDefAdmin(id);
            }

            return null;
        }
        /// <summary>
        /// Example: a GUID identifier with lookupVault false returns -1 without touching the vault,
        /// an alias identifier goes through the cache, and an identifier with neither is taken as
        /// its numeric ID unchanged.
        /// </summary>
        public static int ResolvePropertyDefIDByIdentifier(MFilesAPI.Vault vault, dynamic entries, MFiles.VAF.Configuration.MFIdentifier identifier, bool lookupVault, bool remove)
        {
            // A null identifier resolves to -1, which ResolvePropertyDefAdminByIdentifier turns
            // into a null result.
            if (identifier == null)
                return -1;

            int ret = -1;
            if (identifier.IsGuid)
            {
                if (!lookupVault)
                    return -1;
                ret = vault.PropertyDefOperations.GetPropertyDefIDByGUID(identifier.Guid);
            }
            else if (identifier.Alias.Length > 0)
            {
                ret = ResolvePropertyDefIDByAlias(vault, entries, identifier.Alias, lookupVault, remove);
            }
            else
            {
                ret = identifier.ID;
            }

            return ret;
        }
        public static MFilesAPI.PropertyDefAdmin ResolvePropertyDefAdminByIdentifier(MFilesAPI.Vault vault, dynamic entries, MFiles.VAF.Configuration.MFIdentifier identifier, bool lookupVault, bool remove)
        {
            int id = ResolvePropertyDefIDByIdentifier(vault, entries, identifier, lookupVault, remove);
            if (id >= 0)
            {
                return vault.PropertyDefOperations.GetPropertyDefAdmin(id);
            }

            return null;
        }

        //ObjectType
        public static void AddObjectType(dynamic entries, string alias, string guid)
        {
            entries.ObjectType[alias] = guid;
        }
        /// <summary>
        /// Every alias in the array is mapped to the same GUID, and later duplicates overwrite
        /// earlier ones.
        /// </summary>
        public static void AddObjectType(dynamic entries, string[] aliases, string guid)
        {
            for (int idx = 0; idx < aliases.Length; idx++)
            {
                entries.ObjectType[aliases[idx]] = guid;
            }
        }
        public static void RemoveObjectType(dynamic entries, string alias)
        {
            entries.ObjectType.Remove(alias);
        }
        public static string FindObjectTypeGUID(dynamic entries, string alias)
        {
            return (string)entries.ObjectType[alias];
        }
        /// <summary>
        /// Unlike the value list and property definition versions, this one validates the cached
        /// GUID against the vault and discards the entry if the vault reports no matching type.
        /// </summary>
        public static int ResolveObjectTypeIDByAlias(MFilesAPI.Vault vault, dynamic entries, string alias, bool lookupVault, bool remove)
        {
            //Try cached
            string guid = FindObjectTypeGUID(entries, alias);
            if (guid != null)
            {
                if (remove)
                    RemoveObjectType(entries, alias);

                //Check ID
                int idIndex = vault.ObjectTypeOperations.GetObjectTypeIDByGUID(guid);
                // A negative ID means the cached GUID no longer matches an object type. Example:
                // alias cached, vault returns -1, lookupVault true, so the entry is dropped and
                // the vault's alias lookup result is returned instead.
                if (idIndex < 0)
                {
                    //If not found, bad cache
                    RemoveObjectType(entries, alias);

                    //attempt real lookup
                    if (lookupVault)
                        idIndex = vault.ObjectTypeOperations.GetObjectTypeIDByAlias(alias);
                }
                // When lookupVault is false after a stale hit, the negative ID from the GUID
                // lookup is returned as is.
                return idIndex;
            }

            //optionally look it up
            if (!lookupVault)
                return -1;

            return vault.ObjectTypeOperations.GetObjectTypeIDByAlias(alias);
        }
        /// <summary>
        /// Follows the same identifier rules as ResolvePropertyDefIDByIdentifier, with GUIDs
        /// resolved only when lookupVault is true, aliases resolved through the cache, and the raw
        /// ID otherwise.
        /// </summary>
        public static int ResolveObjectTypeIDByIdentifier(MFilesAPI.Vault vault, dynamic entries, MFiles.VAF.Configuration.MFIdentifier identifier, bool lookupVault, bool remove)
        {
            int ret = -1;
            if (identifier.IsGuid)
            {
                if (!lookupVault)
                    return -1;
                ret = vault.ObjectTypeOperations.GetObjectTypeIDByGUID(identifier.Guid);
            }
            else if (identifier.Alias.Length > 0)
            {
                ret = ResolveObjectTypeIDByAlias(vault, entries, identifier.Alias, lookupVault, remove);
            }
            else
            {
                ret = identifier.ID;
            }

            return ret;
        }
        /// <summary>
        /// Returns null for any negative ID, so callers cannot tell a missing alias apart from a
        /// stale cache entry.
        /// </summary>
        public static MFilesAPI.ObjTypeAdmin ResolveObjectTypeAdminByAlias(MFilesAPI.Vault vault, dynamic entries, string alias, bool lookupVault, bool remove)
        {
            int id = ResolveObjectTypeIDByAlias(vault, entries, alias, lookupVault, remove);
            if (id >= 0)
            {
                return vault.ObjectTypeOperations.GetObjectTypeAdmin(id);
            }

            return null;
        }
        public static MFilesAPI.ObjTypeAdmin ResolveObjectTypeAdminByIdentifier(MFilesAPI.Vault vault, dynamic entries, MFiles.VAF.Configuration.MFIdentifier identifier, bool lookupVault, bool remove)
        {
            int id = ResolveObjectTypeIDByIdentifier(vault, entries, identifier, lookupVault, remove);
            if (id >= 0)
            {
                return vault.ObjectTypeOperations.GetObjectTypeAdmin(id);
            }

            return null;
        }

        //ObjectClass
        public static void AddObjectClass(dynamic entries, string alias, string guid)
        {
            entries.ObjectClass[alias] = guid;
        }
        /// <summary>
        /// Lets several aliases share one class GUID.
        /// </summary>
        public static void AddObjectClass(dynamic entries, string[] aliases, string guid)
        {
            for (int idx = 0; idx < aliases.Length; idx++)
            {
                entries.ObjectClass[aliases[idx]] = guid;
            }
        }
        public static void RemoveObjectClass(dynamic entries, string alias)
        {
            entries.ObjectClass.Remove(alias);
        }
        public static string FindObjectClassGUID(dynamic entries, string alias)
        {
            return (string)entries.ObjectClass[alias];
        }
        /// <summary>
        /// A cached GUID the vault rejects is detected here by catching the exception from the GUID
        /// lookup, not by a negative return as in the object type version.
        /// </summary>
        public static int ResolveClassIDByAlias(MFilesAPI.Vault vault, dynamic entries, string alias, bool lookupVault, bool remove)
        {
            //Try cached
            string guid = FindObjectClassGUID(entries, alias);
            int idIndex = -1;
            if (guid != null)
            {
                if (remove)
                    RemoveObjectClass(entries, alias);

                //Check ID
                try
                {
                    // If this throws, the catch drops the cache entry, which is a no-op when
                    // remove already deleted it.
                    idIndex = vault.ClassOperations.GetObjectClassIDByGUID(guid);
                }
                catch (Exception)
                {
                    //If not found, bad cache
                    RemoveObjectClass(entries, alias);
                    //attempt real lookup
                    idIndex = lookupVault ? vault.ClassOperations.GetObjectClassIDByAlias(alias) : -1;
                }
            }
            else
            {
                //optionally look it up
                if (!lookupVault)
                    return -1;

                // With no cached GUID, any exception from the alias lookup is not caught here and
                // reaches the caller.
                return vault.ClassOperations.GetObjectClassIDByAlias(alias);
            }
            // Reached only after a cached GUID was found, holding either the ID from the GUID
            // lookup or the catch path's result, which is -1 when lookupVault is false.
            return idIndex;
        }
        public static MFilesAPI.ObjectClassAdmin ResolveObjectClassAdminByAlias(MFilesAPI.Vault vault, dynamic entries, string alias, bool lookupVault, bool remove)
        {
            int id = ResolveClassIDByAlias(vault, entries, alias, lookupVault, remove);
            if (id >= 0)
            {
                return vault.ClassOperations.GetObjectClassAdmin(id);
            }

            return null;
        }

        //Views
        public static void AddView(dynamic entries, string alias, string guid)
        {
            entries.View[alias] = guid;
        }
        public static void RemoveView(dynamic entries, string alias)
        {
            entries.View.Remove(alias);
        }
        public static string FindViewGUID(dynamic entries, string alias)
        {
            return (string)entries.View[alias];
        }
        /// <summary>
        /// Like the value list resolver, this uses only the cache and returns -1 for an alias it
        /// does not hold.
        /// </summary>
        public static int ResolveViewIDByAlias(MFilesAPI.Vault vault, dynamic entries, string alias, bool remove)
        {
            //Try cached
            string guid = FindViewGUID(entries, alias);
            if (guid != null)
            {
                if (remove)
                    RemoveView(entries, alias);
                return vault.ViewOperations.GetViewIDByGUID(guid);
            }

            return -1;
        }
    }
}
