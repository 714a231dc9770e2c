/*
 * Helpers that look up, create and edit object types, classes and the property lists of classes
 * through the vault's admin operations. Lookups by alias return null when the vault reports a
 * negative ID. The property-list helpers edit an ObjectClassAdmin's collection in memory; only the
 * RemoveClassProperty overloads save the class, and only when given a vault. Property IDs at or
 * below MFPropertyOps.MAX_MFSYSTEMPROPERTY_IDX are left alone by removal and copying.
 */
using System;
using MFiles.VAF.Configuration.Logging;
using MFilesAPI;

namespace RensaZo.Util
{
    class MFObjectOps
    {
        public static ObjTypeAdmin GetObjectTypeByAlias(Vault vault, string alias)
        {
            int objtypeid = vault.ObjectTypeOperations.GetObjectTypeIDByAlias(alias);
            // A negative ID means no object type has this alias, so null is returned without
            // calling GetObjectTypeAdmin.
            if (objtypeid >= 0)
            {
                return vault.ObjectTypeOperations.GetObjectTypeAdmin(objtypeid);
            }
            return null;
        }

        public static void PrepareSearchCondition(SearchCondition sc, ObjType objtype)
        {
            // The lookup points at the object type itself, with the type's ID as both item and
            // object type; the condition's expression and operator are left to the caller.
            var lookup = new Lookup();
            lookup.DisplayValue = objtype.NameSingular;
            lookup.Item = objtype.ID;
            lookup.ObjectType = objtype.ID;
            sc.TypedValue.SetValueToLookup(lookup);
        }

        public static ObjTypeAdmin CreateObjectType(Vault vault, string alias, string nameSingular, string namePlural, bool canHaveFiles)
        {
            ObjTypeAdmin ota = new ObjTypeAdmin();
            ota.ObjectType.NameSingular = nameSingular;
            ota.ObjectType.NamePlural = namePlural;
            ota.ObjectType.RealObjectType = true;
            ota.ObjectType.AllowAdding = true;
            ota.ObjectType.CanHaveFiles = canHaveFiles;
            ota.ObjectType.ShowCreationCommandInTaskPane = true;
            ota.SemanticAliases.Value = alias;

            // The named ACL with ID -1 supplies both DefaultAccessControlList and the object
            // type's own AccessControlList.
            NamedACL acl = vault.NamedACLOperations.GetNamedACL(-1);
            ota.DefaultAccessControlList = acl.AccessControlList;
            ota.ObjectType.AccessControlList = acl.AccessControlList;

            return vault.ObjectTypeOperations.AddObjectTypeAdmin(ota);
        }

        public static void DeleteObjectType(ILogger logger, Vault vault, ObjTypeAdmin ota)
        {
            // A null argument is ignored, and removal errors are logged rather than thrown, so
            // callers can call this unconditionally.
            if (ota == null) return;
            try
            {
                vault.ObjectTypeOperations.RemoveObjectTypeAdmin(ota.ObjectType.ID);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        public static ObjectClassAdmin CreateClass(Vault vault, string alias, string name, int objecttype)
        {
            ObjectClassAdmin oca = new ObjectClassAdmin();
            oca.Name = name;
            oca.ObjectType = objecttype;
            oca.SemanticAliases.Value = alias;
            return vault.ClassOperations.AddObjectClassAdmin(oca);
        }

        public static ObjectClassAdmin GetClassByAlias(Vault vault, string alias)
        {
            int oclassid = vault.ClassOperations.GetObjectClassIDByAlias(alias);
            if (oclassid >= 0)
            {
                return vault.ClassOperations.GetObjectClassAdmin(oclassid);
            }

            return null;
        }

        // Adds property to a class. If it is already present, it does nothing.
        // idx -1 == last
        public static bool AssociateClassProperty(Vault vault, ObjectClassAdmin oca, PropertyDefAdmin pda, bool required = false, int idx = -1)
        {
            bool present = false;
            // AssociatedPropertyDefs is 1-based; the scan runs over every entry and does not stop
            // at the first match.
            for (int np = 1; np <= oca.AssociatedPropertyDefs.Count; np++)
            {
                if (oca.AssociatedPropertyDefs[np].PropertyDef == pda.PropertyDef.ID)
                {
                    present = true;
                }

            }
            if (!present)
            {
                var apd = new AssociatedPropertyDef();

                apd.PropertyDef = pda.PropertyDef.ID;
                apd.Required = required;
                // Only the in-memory oca changes here; the caller must still save the class for
                // the vault to see the new property.
                oca.AssociatedPropertyDefs.Add(idx, apd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves or inserts pda's property so it ends up at index in the 0-based list, keeping the
        /// other entries in order. Example: props [A,B,C,D] with pda = C and index 1 gives propsnew
        /// [A,B,D], then A, C, B, D. An index past the end appends, a negative index puts it first,
        /// and an existing entry keeps its own Required flag. Returns true only when a new entry
        /// was created.
        /// </summary>
        public static bool InsertClassProperty(System.Collections.Generic.List<AssociatedPropertyDef> props, int index, PropertyDefAdmin pda, bool required)
        {
            var propsnew = new System.Collections.Generic.List<AssociatedPropertyDef>();
            AssociatedPropertyDef existing = null;
            int i;
            for (i = 0; i < props.Count; i++)
            {
                var ap = props[i];
                if(ap.PropertyDef==pda.PropertyDef.ID)
                {
                    existing = ap;
                }
                else
                {
                    propsnew.Add(ap);
                }
            }
            props.Clear();
            for (i = 0; i < index && i < propsnew.Count; i++)
            {
                props.Add(propsnew[i]);
            }
            if (existing == null)
            {
                var apd = new AssociatedPropertyDef();
                apd.PropertyDef = pda.PropertyDef.ID;
                apd.Required = required;
                props.Add(apd);
            }
            else
            {
                props.Add(existing);
            }
            // i stops at the smaller of index and propsnew.Count, so this loop appends whatever
            // lies after the insertion point.
            while (i < propsnew.Count)
            {
                props.Add(propsnew[i]);
                i++;
            }
            return existing == null;
        }

        public static void RemoveClassProperty(Vault vault, ObjectClassAdmin oca, PropertyDefAdmin pda)
        {
            // System-range property IDs are never removed.
            if (pda.PropertyDef.ID <= MFPropertyOps.MAX_MFSYSTEMPROPERTY_IDX) return;
            for (int np = 1; np <= oca.AssociatedPropertyDefs.Count; np++)
            {
                if (oca.AssociatedPropertyDefs[np].PropertyDef == pda.PropertyDef.ID)
                {
                    oca.AssociatedPropertyDefs.Remove(np);
                    // Without a vault only the in-memory collection changes; with one the class is
                    // saved at once. Only the first matching entry is removed.
                    if(vault != null)
                    {
                        vault.ClassOperations.UpdateObjectClassAdmin(oca);
                        return;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Same as the overload above, but matches by property definition ID.
        /// </summary>
        public static void RemoveClassProperty(Vault vault, ObjectClassAdmin oca, int pdefID)
        {
            if (pdefID <= MFPropertyOps.MAX_MFSYSTEMPROPERTY_IDX) return;
            for (int np = 1; np <= oca.AssociatedPropertyDefs.Count; np++)
            {
                if (oca.AssociatedPropertyDefs[np].PropertyDef == pdefID)
                {
                    oca.AssociatedPropertyDefs.Remove(np);
                    if (vault != null)
                    {
                        vault.ClassOperations.UpdateObjectClassAdmin(oca);
                        return;
                    }
                    break;
                }
            }
        }

        public static void PrepareOCA(ObjectClassAdmin oca, ObjectClass oc)
        {
            //Copy prop list from another class.
            for(int ind = 1; ind<=oc.AssociatedPropertyDefs.Count; ind++)
            {
                // Skips system-range properties and the source class's name property, and appends
                // clones at the end without checking oca for duplicates.
                if (
                    (oc.AssociatedPropertyDefs[ind].PropertyDef > MFPropertyOps.MAX_MFSYSTEMPROPERTY_IDX)
                    &&
                    (oc.AssociatedPropertyDefs[ind].PropertyDef != oc.NamePropertyDef))
                {
                    oca.AssociatedPropertyDefs.Add(-1, oc.AssociatedPropertyDefs[ind].Clone());
                }
            }
        }
    }
}
