/*
 * Sets up and reads back the process-map object type in an M-Files vault. CreateObjectTypes loads
 * an alias-to-GUID map with PMapAliasToGUID and looks for the object type, first by its new alias
 * and then by its deprecated alias. If the type is missing, it creates the type, its five classes
 * and five workflow property defs. If the type exists, it updates aliases, merges property defs
 * and removes any other classes. Both paths write the map back to named values at the end. The
 * Append methods put vault IDs into a dynamic JSON store for a caller; they never create anything.
 */
using MFilesAPI;
using Newtonsoft.Json.Linq;
using RensaZo.Configuration;
using RensaZo.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RensaZo
{
    /// <summary>
    /// Holds no state, only alias and name constants. Each vault item has a new alias and a
    /// deprecated one; lookups try the new alias first and fall back to the deprecated one.
    /// </summary>
    static class ObjectTypeManager
    {
        // Workflow Object type (workflow, portfolio)
        const string PMAP_OBJECTTYPE_ALIAS = "PMAP_OBJECT_TYPE";            // DEPRECATED
        /// <summary>
        /// Public, so other code can resolve the process-map type by the same alias that
        /// CreateObjectTypes writes first into the type's semantic aliases.
        /// </summary>
        public const string PMAP_OBJECTTYPE_ALIAS_NEW = "M-Files.ProcessMaps.ObjType.ProcessMap"; // New alias
        /// <summary>
        /// Display names used only when CreateObjectTypes creates a new object type; an existing
        /// type keeps its names.
        /// </summary>
        const string PMAP_OBJECTTYPE_NAME_SINGULAR = "Process Map";
        const string PMAP_OBJECTTYPE_NAME_PLURAL = "Process Maps";
        
        // BPMN Collaboration
        const string BPMNCOLLABORATION_CLASS_ALIAS = "PMAP_CLASS_BPMN_COLLABORATION";    // DEPRECATED
        public const string BPMNCOLLABORATION_CLASS_ALIAS_NEW = "M-Files.ProcessMaps.ObjClass.BPMNCollaboration";  // New alias
        public const string BPMNCOLLABORATION_CLASS_NAME = "BPMN Collaboration";
        /// <summary>
        /// The map type strings match the deprecated class aliases. AppendClassData writes them as
        /// "maptype", and AppendClassPropertyData uses WORKFLOW_MAPTYPE as the key for its property
        /// block.
        /// </summary>
        public const string BPMNCOLLABORATION_MAPTYPE = "PMAP_CLASS_BPMN_COLLABORATION";

        // Flowchart Class
        const string FLOWCHART_CLASS_ALIAS = "PMAP_CLASS_FLOW_CHART";       // DEPRECATED
        public const string FLOWCHART_CLASS_ALIAS_NEW = "M-Files.ProcessMaps.ObjClass.FlowChart"; // New Alias
        /// <summary>
        /// Class names are applied only when a class is created, or when the predefined class is
        /// renamed to the BPMN name.
        /// </summary>
        public const string FLOWCHART_CLASS_NAME = "FLOW Chart";
        public const string FLOWCHART_MAPTYPE = "PMAP_CLASS_FLOW_CHART";

        // EPC Diagram
        const string EPCDIAGRAM_CLASS_ALIAS = "PMAP_CLASS_EPC_DIAGRAM";     // DEPRECATED
        public const string EPCDIAGRAM_CLASS_ALIAS_NEW = "M-Files.ProcessMaps.ObjClass.EPCDiagram"; // New alias
        public const string EPCDIAGRAM_CLASS_NAME = "EPC Diagram";
        public const string EPCDIAGRAM_MAPTYPE = "PMAP_CLASS_EPC_DIAGRAM";

        // Process Portfolio
        const string PORTFOLIO_CLASS_ALIAS = "PMAP_CLASS_PORTFOLIO";        // DEPRECATED
        public const string PORTFOLIO_CLASS_ALIAS_NEW = "M-Files.ProcessMaps.ObjClass.Portfolio";   // New alias
        public const string PORTFOLIO_CLASS_NAME = "Portfolio";
        public const string PORTFOLIO_MAPTYPE = "PMAP_CLASS_PORTFOLIO";

        // Workflow Class
        const string WORKFLOW_CLASS_ALIAS = "PMAP_CLASS_WORKFLOW";          // DEPRECATED
        public const string WORKFLOW_CLASS_ALIAS_NEW = "M-Files.ProcessMaps.ObjClass.Workflow";    // New alias
        public const string WORKFLOW_CLASS_NAME = "Workflow";
        public const string WORKFLOW_MAPTYPE = "PMAP_CLASS_WORKFLOW";

        // Tab Title property
        const string PMAP_PROP_TABTITLE_ALIAS = "PMAP_PROPERTY_MAPTITLE";          // DEPRECATED
        public const string PMAP_PROP_TABTITLE_ALIAS_NEW = "M-Files.ProcessMaps.Property.TabTitle";  // New alias

        // Tab Focus property
        const string PMAP_PROP_TABFOCUS_ALIAS = "PMAP_PROPERTY_MAPFOCUS";          // DEPRECATED
        public const string PMAP_PROP_TABFOCUS_ALIAS_NEW = "M-Files.ProcessMaps.Property.TabFocus";  // New alias

        // Workflow descriptor property
        const string PMAP_PROP_WORKFLOW_ALIAS = "PMAP_PROPERTY_MAPWORKFLOW";       // DEPRECATED
        public const string PMAP_PROP_WORKFLOW_ALIAS_NEW = "M-Files.ProcessMaps.Property.Workflow";  // New alias

        // Priority property
        const string PMAP_PROP_PRIO_ALIAS = "PMAP_PROPERTY_MAPPRIORITY";           // DEPRECATED
        public const string PMAP_PROP_PRIO_ALIAS_NEW = "M-Files.ProcessMaps.Property.Priority";     // New alias

        // Hide property
        const string PMAP_PROP_HIDE_ALIAS = "PMAP_PROPERTY_MAPHIDDEN";             // DEPRECATED
        public const string PMAP_PROP_HIDE_ALIAS_NEW = "M-Files.ProcessMaps.Property.Hidden";       // New alias

        /// <summary>
        /// Add the process map object type ID to the named values store
        /// </summary>
        /// <param name="vault"></param>
        /// <param name="store"></param>
        public static void AppendPMObjectType(Vault vault, dynamic store) {
            // get the ID, the new alias (or the deprecated alias)
            var rensazoObjectType = vault.ObjectTypeOperations.GetObjectTypeIDByAlias(PMAP_OBJECTTYPE_ALIAS_NEW);
            // A negative ID means the alias was not found, so the deprecated alias is tried next.
            // If both miss, the negative value is stored as it is.
            if (rensazoObjectType < 0) {
                rensazoObjectType = vault.ObjectTypeOperations.GetObjectTypeIDByAlias(PMAP_OBJECTTYPE_ALIAS);
            }
            // Dynamic member assignment, so the store gets a key named PMapObjectTypeID.
            store.PMapObjectTypeID = rensazoObjectType;
        }

        /// <summary>
        /// Adds one entry per map class, keyed by the class ID as a string. Classes are looked up
        /// only by their new alias, and map types are passed in a fixed order. If two aliases
        /// resolve to the same class ID, the later call overwrites the earlier entry.
        /// </summary>
        public static void AppendClassData(Vault vault, dynamic store) {
            // collect class data by valus in the valuelist
            CollectClassData(vault, store, BPMNCOLLABORATION_CLASS_ALIAS_NEW, BPMNCOLLABORATION_MAPTYPE);
            CollectClassData(vault, store, FLOWCHART_CLASS_ALIAS_NEW, FLOWCHART_MAPTYPE);
            CollectClassData(vault, store, EPCDIAGRAM_CLASS_ALIAS_NEW, EPCDIAGRAM_MAPTYPE);
            CollectClassData(vault, store, PORTFOLIO_CLASS_ALIAS_NEW, PORTFOLIO_MAPTYPE);
            CollectClassData(vault, store, WORKFLOW_CLASS_ALIAS_NEW, WORKFLOW_MAPTYPE);
        }

        public static void AppendClassPropertyData(Vault vault, dynamic store)
        {
            // Collects all five property-def entries into one object. The object is then stored
            // under the workflow map type, e.g.
            // store["PMAP_CLASS_WORKFLOW"]["M-Files.ProcessMaps.Property.TabTitle"].pdefID. A
            // property def that cannot be found adds no key.
            dynamic pdata = new JObject();
            // collect data per valuelist class
            CollectClassPropertyData(vault, pdata, PMAP_PROP_TABTITLE_ALIAS_NEW, PMAP_PROP_TABTITLE_ALIAS);
            CollectClassPropertyData(vault, pdata, PMAP_PROP_TABFOCUS_ALIAS_NEW, PMAP_PROP_TABFOCUS_ALIAS);
            CollectClassPropertyData(vault, pdata, PMAP_PROP_WORKFLOW_ALIAS_NEW, PMAP_PROP_WORKFLOW_ALIAS);
            CollectClassPropertyData(vault, pdata, PMAP_PROP_PRIO_ALIAS_NEW, PMAP_PROP_PRIO_ALIAS);
            CollectClassPropertyData(vault, pdata, PMAP_PROP_HIDE_ALIAS_NEW, PMAP_PROP_HIDE_ALIAS);

            // store property data per class
            store[WORKFLOW_MAPTYPE] = pdata;
        }

        /// <summary>
        /// Produces an entry such as store["12"] = { maptype: "PMAP_CLASS_FLOW_CHART", mapname:
        /// &lt;vault class name&gt; }. The name comes from the vault, so a renamed class reports
        /// its current name.
        /// </summary>
        private static void CollectClassData(Vault vault, dynamic store, string alias, string maptype) {
            // store the class name and the map type
            // get class ID
            var classid = vault.ClassOperations.GetObjectClassIDByAlias(alias);
            // The name is read from the vault's class object, not from the class-name constants
            // above.
            var oclass = vault.ClassOperations.GetObjectClass(classid);

            // data fot this class
            dynamic mapclassprops = new JObject();
            mapclassprops.maptype = maptype;
            mapclassprops.mapname = oclass.Name;

            // add to store keyed by class ID
            store[oclass.ID.ToString()] = mapclassprops;
        }
        
        /// <summary>
        /// Resolves one property def by its new alias, then its deprecated alias. It adds a {
        /// pdefID } entry under both alias keys, so a reader can look it up by either one.
        /// </summary>
        private static void CollectClassPropertyData(Vault vault, dynamic store, string alias, string aliasalt) {
            // store the property ID by semantic alias
            var pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(alias);
            // The deprecated alias is used only when the new alias resolves to nothing.
            if (pdefid < 0) pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(aliasalt);
            // Neither alias exists, so no key is written and the store is left as it was.
            if (pdefid < 0) return;

            // Each property gets its own object, so the entries for different properties share no
            // state.
            dynamic pdata = new JObject();
            pdata.pdefID = pdefid;

            // add to store keyed by both aliases
            store[alias] = pdata;
            // The same entry is stored a second time under the deprecated alias.
            store[aliasalt] = pdata;
        }


        // create object types as needed
        public static Dictionary<string, ObjTypeAdmin> CreateObjectTypes(Vault vault) {
            // collect the data to be returned to the caller
            var result = new Dictionary<string, ObjTypeAdmin>();

            // find or create object type 
            dynamic alias2guid = PMapAliasToGUID.ReadFromNamedValues(vault);
            // Resolution goes through the alias-to-GUID map read just above, not only through
            // vault aliases. A negative result means not found, and the deprecated alias is tried
            // next.
            int objtypeid = PMapAliasToGUID.ResolveObjectTypeIDByAlias(vault, alias2guid, PMAP_OBJECTTYPE_ALIAS_NEW, true, false);
            if (objtypeid < 0)
                objtypeid = PMapAliasToGUID.ResolveObjectTypeIDByAlias(vault, alias2guid, PMAP_OBJECTTYPE_ALIAS, true, false);

            // Neither alias resolved, so a complete new object type with its classes and property
            // defs is built.
            if (objtypeid < 0) {
                // create new
                var ota = new ObjTypeAdmin();
                // The names are the process-map constants; an existing type found later keeps
                // whatever names it has.
                ota.ObjectType.NameSingular = PMAP_OBJECTTYPE_NAME_SINGULAR;
                ota.ObjectType.NamePlural = PMAP_OBJECTTYPE_NAME_PLURAL;
                // A real object type whose objects can be added, carry files and be created from
                // the task pane.
                ota.ObjectType.RealObjectType = true;
                ota.ObjectType.AllowAdding = true;
                ota.ObjectType.CanHaveFiles = true;
                ota.ObjectType.ShowCreationCommandInTaskPane = true;

                // add semantic alias (dual)
                ota.SemanticAliases.Value = PMAP_OBJECTTYPE_ALIAS_NEW + "; " + PMAP_OBJECTTYPE_ALIAS;

                // set permissions from the built-in named ACL
                var sysACL = vault.NamedACLOperations.GetNamedACL(-1);
                // The same named ACL is used both as the default for new objects and as the object
                // type's own permissions.
                ota.DefaultAccessControlList = sysACL.AccessControlList;
                ota.ObjectType.AccessControlList = sysACL.AccessControlList;

                // create the actual object type
                ota = vault.ObjectTypeOperations.AddObjectTypeAdmin(ota);

                // create object classes for various maps
                var oca = vault.ClassOperations.GetObjectClassesAdmin(ota.ObjectType.ID);

                // default bpmn class name
                oca[1].Name = BPMNCOLLABORATION_CLASS_NAME;
                // set dual aliases
                oca[1].SemanticAliases.Value = BPMNCOLLABORATION_CLASS_ALIAS_NEW + "; " + BPMNCOLLABORATION_CLASS_ALIAS;
                // update
                vault.ClassOperations.UpdateObjectClassAdmin(oca[1]);

                // store alias to class guid
                var valueListItem = vault.ValueListItemOperations.GetValueListItemByID((int)MFBuiltInValueList.MFBuiltInValueListClasses, oca[1].ID);
                // The class GUID comes from the built-in classes value list. Only the deprecated
                // BPMN alias is recorded in the map here, while CreatePMObjClass records every
                // alias of its class.
                if (valueListItem != null) {
                    PMapAliasToGUID.AddObjectClass(alias2guid, BPMNCOLLABORATION_CLASS_ALIAS, valueListItem.ItemGUID);
                }

                // The remaining four classes are created with both aliases; only the workflow
                // class is kept for the property associations below.
                CreatePMObjClass(vault, alias2guid, ota, FLOWCHART_CLASS_NAME, new string[] { FLOWCHART_CLASS_ALIAS_NEW, FLOWCHART_CLASS_ALIAS });
                CreatePMObjClass(vault, alias2guid, ota, EPCDIAGRAM_CLASS_NAME, new string[] { EPCDIAGRAM_CLASS_ALIAS_NEW, EPCDIAGRAM_CLASS_ALIAS });
                CreatePMObjClass(vault, alias2guid, ota, PORTFOLIO_CLASS_NAME, new string[] { PORTFOLIO_CLASS_ALIAS_NEW, PORTFOLIO_CLASS_ALIAS });
                ObjectClassAdmin workflow = CreatePMObjClass(vault, alias2guid, ota, WORKFLOW_CLASS_NAME, new string[] { WORKFLOW_CLASS_ALIAS_NEW, WORKFLOW_CLASS_ALIAS });

                // add the workflow specific property defs
                var pdef = CreateWFMapPropertyDef(vault, ota.ObjectType.ID);
                // Each Create*PropertyDef call finds an existing def by alias or creates it, so
                // the defs are reused when they already exist. The workflow def is associated with
                // an extra true argument, unlike the other four.
                MFObjectOps.AssociateClassProperty(vault, workflow, pdef, true);
                pdef = CreateWFTitlePropertyDef(vault, ota.ObjectType.ID);
                MFObjectOps.AssociateClassProperty(vault, workflow, pdef);
                pdef = CreateWFPriorityPropertyDef(vault, ota.ObjectType.ID);
                MFObjectOps.AssociateClassProperty(vault, workflow, pdef);
                pdef = CreateWFHiddenPropertyDef(vault, ota.ObjectType.ID);
                MFObjectOps.AssociateClassProperty(vault, workflow, pdef);
                pdef = CreateWFFocusPropertyDef(vault, ota.ObjectType.ID);
                MFObjectOps.AssociateClassProperty(vault, workflow, pdef);
                // The workflow class is written back once, after all five associations have been
                // applied to it.
                vault.ClassOperations.UpdateObjectClassAdmin(workflow);

                // store alias to GUID info
                PMapAliasToGUID.AddObjectType(alias2guid, new string[] { PMAP_OBJECTTYPE_ALIAS_NEW, PMAP_OBJECTTYPE_ALIAS }, ota.ObjectType.GUID);

                // add to result list
                result.Add(PMAP_OBJECTTYPE_ALIAS_NEW, ota);
            } else {
                // Process object type already exists, check for updates
                var ota = UpdatePMObjectType(vault, vault.ObjectTypeOperations.GetObjectTypeAdmin(objtypeid), new string[] { PMAP_OBJECTTYPE_ALIAS_NEW });

                // collect all classes and their respective properties that we have processed
                var classesAdmin = vault.ClassOperations.GetObjectClassesAdmin(ota.ObjectType.ID);
                // The first predefined class of the object type is treated as the BPMN
                // collaboration class.
                ObjectClassAdmin diagram = null;
                // The loop stops at the first predefined class; any later one is handled by the
                // cleanup below.
                foreach (ObjectClassAdmin oca in classesAdmin) {
                    if (oca.Predefined) {
                        diagram = oca;
                        break;
                    }
                }
                // default bpmn class
                if (diagram!= null) {
                    // New alias first, then the deprecated one, matching the order the create path
                    // writes.
                    string[] aliases = new string[] { BPMNCOLLABORATION_CLASS_ALIAS_NEW, BPMNCOLLABORATION_CLASS_ALIAS };
                    // The class object from GetObjectClass supplies the property defs that are
                    // merged into the admin object below.
                    var def = vault.ClassOperations.GetObjectClass(diagram.ID);
                    // update class name?
                    if (!FindAlias(diagram.SemanticAliases.Value, aliases)) {
                        // The class is renamed only when it carries neither BPMN alias, so a class
                        // already tagged keeps a name given by a user.
                        diagram.Name = BPMNCOLLABORATION_CLASS_NAME;
                    }

                    // add current property defs
                    for (int c = 1; c <= def.AssociatedPropertyDefs.Count; c++) {
                        // M-Files collections are 1-based, hence the index runs from 1 to Count
                        // inclusive.
                        var addpdef = def.AssociatedPropertyDefs[c];
                        // IDs up to 999 are treated as built-in property defs and are never
                        // copied.
                        if (addpdef.PropertyDef <= 999) continue;
                        // A def is appended only when its ID is not already associated; -1 means
                        // add at the end.
                        if (FindClassProp(diagram.AssociatedPropertyDefs, addpdef)) continue;
                        diagram.AssociatedPropertyDefs.Add(-1, addpdef);
                    }

                    // add alias
                    diagram.SemanticAliases.Value = JoinAliases(diagram.SemanticAliases.Value, aliases);
                    // Saves the merged property defs and the aliases in one update; JoinAliases
                    // puts the given aliases first.
                    vault.ClassOperations.UpdateObjectClassAdmin(diagram);
                    // The class GUID from the classes value list is recorded under the deprecated
                    // BPMN alias, the same as in the create path.
                    var valueListItem = vault.ValueListItemOperations.GetValueListItemByID((int)MFBuiltInValueList.MFBuiltInValueListClasses, diagram.ID);
                    if (valueListItem != null) {
                        PMapAliasToGUID.AddObjectClass(alias2guid, BPMNCOLLABORATION_CLASS_ALIAS, valueListItem.ItemGUID);
                    }
                }
                // Each class is found by either alias or created. Only the new alias is passed for
                // updating, so an existing class gains it at the front of its alias list and keeps
                // its other aliases.
                ObjectClassAdmin flowchart = UpdatePMObjClass(vault, alias2guid, ota, FLOWCHART_CLASS_NAME, new string[] { FLOWCHART_CLASS_ALIAS_NEW, FLOWCHART_CLASS_ALIAS }, new string[] { FLOWCHART_CLASS_ALIAS_NEW });
                ObjectClassAdmin epcdiag = UpdatePMObjClass(vault, alias2guid, ota, EPCDIAGRAM_CLASS_NAME, new string[] { EPCDIAGRAM_CLASS_ALIAS_NEW, EPCDIAGRAM_CLASS_ALIAS }, new string[] { EPCDIAGRAM_CLASS_ALIAS_NEW });
                ObjectClassAdmin portfolio = UpdatePMObjClass(vault, alias2guid, ota, PORTFOLIO_CLASS_NAME, new string[] { PORTFOLIO_CLASS_ALIAS_NEW, PORTFOLIO_CLASS_ALIAS }, new string[] { PORTFOLIO_CLASS_ALIAS_NEW });
                ObjectClassAdmin workflow = UpdatePMObjClass(vault, alias2guid, ota, WORKFLOW_CLASS_NAME, new string[] { WORKFLOW_CLASS_ALIAS_NEW, WORKFLOW_CLASS_ALIAS }, new string[] { WORKFLOW_CLASS_ALIAS_NEW });

                // update workflow specific propertrydefs
                var pdef = CreateWFMapPropertyDef(vault, ota.ObjectType.ID);
                // Each association reports whether it changed the workflow class. Compound "|=" on
                // bool always evaluates its right side, so all five associations run even after
                // the first change.
                bool pchanged = MFObjectOps.AssociateClassProperty(vault, workflow, pdef, true);
                pdef = CreateWFTitlePropertyDef(vault, ota.ObjectType.ID);
                // The title association gets extra arguments (false, 3) that the other
                // associations do not.
                pchanged |= MFObjectOps.AssociateClassProperty(vault, workflow, pdef, false, 3);
                pdef = CreateWFPriorityPropertyDef(vault, ota.ObjectType.ID);
                pchanged |= MFObjectOps.AssociateClassProperty(vault, workflow, pdef);
                pdef = CreateWFHiddenPropertyDef(vault, ota.ObjectType.ID);
                pchanged |= MFObjectOps.AssociateClassProperty(vault, workflow, pdef);
                pdef = CreateWFFocusPropertyDef(vault, ota.ObjectType.ID);
                pchanged |= MFObjectOps.AssociateClassProperty(vault, workflow, pdef);
                // The workflow class is saved only if at least one association changed it.
                if (pchanged) {
                    vault.ClassOperations.UpdateObjectClassAdmin(workflow);
                }

                // cleanup, remove unused classes
                foreach (ObjectClassAdmin oca in classesAdmin) {
                    // Any class of this object type other than the five kept ones is removed from
                    // the vault. classesAdmin was read before UpdatePMObjClass ran, so a class
                    // that call created just now is not in the list and is left alone.
                    if (oca.ID == diagram.ID
                            || oca.ID == flowchart.ID
                            || oca.ID == epcdiag.ID
                            || oca.ID == portfolio.ID
                            || oca.ID == workflow.ID) {
                        continue;
                    }
                    // Removal is by class ID, for every class not matched above.
                    vault.ClassOperations.RemoveObjectClassAdmin(oca.ID);
                }

                // store alias to GUID info
                PMapAliasToGUID.AddObjectType(alias2guid, new string[] { PMAP_OBJECTTYPE_ALIAS_NEW, PMAP_OBJECTTYPE_ALIAS }, ota.ObjectType.GUID);

                // add to result list
                result.Add(PMAP_OBJECTTYPE_ALIAS_NEW, ota);
            }

            // store alias to GUID info
            PMapAliasToGUID.StoreToNamedValues(vault, alias2guid);
            // The map has been written back to named values on both paths, and the result holds
            // one entry keyed by the new object-type alias.
            return result;
        }

        /// <summary>
        /// Forces the real-type and files flags on and moves the given aliases to the front. For
        /// example, "PMAP_OBJECT_TYPE" becomes
        /// "M-Files.ProcessMaps.ObjType.ProcessMap;PMAP_OBJECT_TYPE". It returns the admin object
        /// the vault gives back after the update.
        /// </summary>
        private static ObjTypeAdmin UpdatePMObjectType(Vault vault, ObjTypeAdmin ota, string[] aliases) {
            // basic flags
            ota.ObjectType.RealObjectType = true;
            ota.ObjectType.CanHaveFiles = true;

            // update alias - dual
            ota.SemanticAliases.Value = JoinAliases(ota.SemanticAliases.Value, aliases);

            // The caller uses this returned object, and in particular its ObjectType.ID, to list
            // and update the classes.
            return vault.ObjectTypeOperations.UpdateObjectTypeAdmin(ota);
        }

        /// <summary>
        /// Creates the class with its aliases joined by ";" without spaces. Every alias stored on
        /// the new class is then recorded in the alias-to-GUID map under the class's value-list
        /// GUID.
        /// </summary>
        private static ObjectClassAdmin CreatePMObjClass(Vault vault, dynamic alias2guid, ObjTypeAdmin ota, string name, string[] aliases) {
            // The new class is created under this process-map object type, whose ID comes from
            // ota.
            var oca = MFObjectOps.CreateClass(vault, String.Join(";", aliases), name, ota.ObjectType.ID);

            // store alias to class guid
            var valueListItem = vault.ValueListItemOperations.GetValueListItemByID((int)MFBuiltInValueList.MFBuiltInValueListClasses, oca.ID);
            // If no value-list item is returned, nothing is recorded and the class is still
            // returned.
            if (valueListItem != null) {
                PMapAliasToGUID.AddObjectClass(alias2guid, oca.SemanticAliases.Value.Split(';'), valueListItem.ItemGUID);
            }

            return oca;
        }

        /// <summary>
        /// Like CreatePMObjClass, but UpdateClass may return an existing class. The recorded
        /// aliases are those on the class after the update, so the result is the merged list.
        /// </summary>
        private static ObjectClassAdmin UpdatePMObjClass(Vault vault, dynamic alias2guid, ObjTypeAdmin ota, string name, string[] aliasesCreate, string[] aliasesUpdate) {
            var oca = UpdateClass(vault, name, ota.ObjectType.ID, aliasesCreate, aliasesUpdate);

            // store alias to class guid
            var valueListItem = vault.ValueListItemOperations.GetValueListItemByID((int)MFBuiltInValueList.MFBuiltInValueListClasses, oca.ID);
            // Splitting on ';' keeps any spaces around aliases, so each piece is recorded exactly
            // as it is stored.
            if (valueListItem != null) {
                PMapAliasToGUID.AddObjectClass(alias2guid, oca.SemanticAliases.Value.Split(';'), valueListItem.ItemGUID);
            }

            return oca;
        }

        /// <summary>
        /// Finds the title def by its new alias, then its deprecated alias. If neither exists, it
        /// creates a searchable text def limited to the given object type and carrying both
        /// aliases. Otherwise it only moves the new alias to the front and saves, leaving the def's
        /// name and type unchanged.
        /// </summary>
        private static PropertyDefAdmin CreateWFTitlePropertyDef(Vault vault, int objecttype) {
            PropertyDefAdmin pda;
            int pdefid;
            pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(PMAP_PROP_TABTITLE_ALIAS_NEW);
            if (pdefid<0)
                pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(PMAP_PROP_TABTITLE_ALIAS);
            if (pdefid<0) {
                pda = new PropertyDefAdmin();
                pda.PropertyDef.Name = "Map Title";
                pda.PropertyDef.BasedOnValueList = false;
                pda.PropertyDef.DataType = MFDataType.MFDatatypeText;
                pda.PropertyDef.AllObjectTypes = false;
                pda.PropertyDef.ObjectType = objecttype;
                pda.PropertyDef.ObjectsSearchableByThisProperty = true;
                pda.SemanticAliases.Value = PMAP_PROP_TABTITLE_ALIAS_NEW + ";" + PMAP_PROP_TABTITLE_ALIAS;
                pda = vault.PropertyDefOperations.AddPropertyDefAdmin(pda);
            } else {
                // The existing def is loaded so that only its aliases are changed.
                pda = vault.PropertyDefOperations.GetPropertyDefAdmin(pdefid);
                pda.SemanticAliases.Value = JoinAliases(pda.SemanticAliases.Value, new string[] { PMAP_PROP_TABTITLE_ALIAS_NEW });
                // The object returned is the loaded admin object carrying the updated aliases, not
                // the result of the update call.
                vault.PropertyDefOperations.UpdatePropertyDefAdmin(pda);
            }
            return pda;
        }

        /// <summary>
        /// Same find-or-create pattern as the title def, for a searchable Boolean def named "Map
        /// Focus".
        /// </summary>
        public static PropertyDefAdmin CreateWFFocusPropertyDef(Vault vault, int objecttype) {
            PropertyDefAdmin pda;
            int pdefid;
            pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(PMAP_PROP_TABFOCUS_ALIAS_NEW);
            if (pdefid < 0)
                pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(PMAP_PROP_TABFOCUS_ALIAS);
            if (pdefid < 0) {
                pda = new PropertyDefAdmin();
                pda.PropertyDef.Name = "Map Focus";
                pda.PropertyDef.DataType = MFDataType.MFDatatypeBoolean;
                pda.PropertyDef.ObjectType = objecttype;
                pda.PropertyDef.ObjectsSearchableByThisProperty = true;
                pda.SemanticAliases.Value = PMAP_PROP_TABFOCUS_ALIAS_NEW + ";" + PMAP_PROP_TABFOCUS_ALIAS;
                pda = vault.PropertyDefOperations.AddPropertyDefAdmin(pda);
            } else {
                pda = vault.PropertyDefOperations.GetPropertyDefAdmin(pdefid);
                pda.SemanticAliases.Value = JoinAliases(pda.SemanticAliases.Value, new string[] { PMAP_PROP_TABFOCUS_ALIAS_NEW });
                vault.PropertyDefOperations.UpdatePropertyDefAdmin(pda);
            }
            return pda;
        }

        /// <summary>
        /// Same pattern, for a lookup def on the built-in workflows value list, so its value refers
        /// to an M-Files workflow.
        /// </summary>
        public static PropertyDefAdmin CreateWFMapPropertyDef(Vault vault, int objecttype) {
            PropertyDefAdmin pda;
            int pdefid;
            pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(PMAP_PROP_WORKFLOW_ALIAS_NEW);
            if (pdefid < 0)
                pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(PMAP_PROP_WORKFLOW_ALIAS);
            if (pdefid < 0) {
                pda = new PropertyDefAdmin();
                pda.PropertyDef.Name = "Map Workflow";
                pda.PropertyDef.BasedOnValueList = true;
                pda.PropertyDef.DataType = MFDataType.MFDatatypeLookup;
                // The value list is fixed to workflows only when the def is created; an existing
                // def keeps its own value list.
                pda.PropertyDef.ValueList = (int)MFBuiltInValueList.MFBuiltInValueListWorkflows;
                pda.PropertyDef.AllObjectTypes = false;
                pda.PropertyDef.ObjectType = objecttype;
                pda.PropertyDef.ObjectsSearchableByThisProperty = true;
                pda.SemanticAliases.Value = PMAP_PROP_WORKFLOW_ALIAS_NEW + ";" + PMAP_PROP_WORKFLOW_ALIAS;
                pda = vault.PropertyDefOperations.AddPropertyDefAdmin(pda);
            } else {
                pda = vault.PropertyDefOperations.GetPropertyDefAdmin(pdefid);
                pda.SemanticAliases.Value = JoinAliases(pda.SemanticAliases.Value, new string[] { PMAP_PROP_WORKFLOW_ALIAS_NEW });
                vault.PropertyDefOperations.UpdatePropertyDefAdmin(pda);
            }
            return pda;
        }


        /// <summary>
        /// Same pattern, for a searchable integer def named "Map Priority".
        /// </summary>
        public static PropertyDefAdmin CreateWFPriorityPropertyDef(Vault vault, int objecttype) {
            PropertyDefAdmin pda;
            int pdefid;
            pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(PMAP_PROP_PRIO_ALIAS_NEW);
            if (pdefid < 0)
                pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(PMAP_PROP_PRIO_ALIAS);
            if (pdefid < 0) {
                pda = new PropertyDefAdmin();
                pda.PropertyDef.Name = "Map Priority";
                pda.PropertyDef.DataType = MFDataType.MFDatatypeInteger;
                pda.PropertyDef.ObjectType = objecttype;
                pda.PropertyDef.ObjectsSearchableByThisProperty = true;
                pda.SemanticAliases.Value = PMAP_PROP_PRIO_ALIAS_NEW + ";" + PMAP_PROP_PRIO_ALIAS;
                pda = vault.PropertyDefOperations.AddPropertyDefAdmin(pda);
            } else {
                pda = vault.PropertyDefOperations.GetPropertyDefAdmin(pdefid);
                pda.SemanticAliases.Value = JoinAliases(pda.SemanticAliases.Value, new string[] { PMAP_PROP_PRIO_ALIAS_NEW });
                vault.PropertyDefOperations.UpdatePropertyDefAdmin(pda);
            }
            return pda;
        }


        /// <summary>
        /// Same pattern, for a searchable Boolean def named "Map Hidden".
        /// </summary>
        public static PropertyDefAdmin CreateWFHiddenPropertyDef(Vault vault, int objecttype) {
            PropertyDefAdmin pda;
            int pdefid;
            pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(PMAP_PROP_HIDE_ALIAS_NEW);
            if (pdefid < 0)
                pdefid = vault.PropertyDefOperations.GetPropertyDefIDByAlias(PMAP_PROP_HIDE_ALIAS);
            if (pdefid < 0) {
                pda = new PropertyDefAdmin();
                pda.PropertyDef.Name = "Map Hidden";
                pda.PropertyDef.DataType = MFDataType.MFDatatypeBoolean;
                pda.PropertyDef.ObjectType = objecttype;
                pda.PropertyDef.ObjectsSearchableByThisProperty = true;
                pda.SemanticAliases.Value = PMAP_PROP_HIDE_ALIAS_NEW + ";" + PMAP_PROP_HIDE_ALIAS;
                pda = vault.PropertyDefOperations.AddPropertyDefAdmin(pda);
            } else {
                pda = vault.PropertyDefOperations.GetPropertyDefAdmin(pdefid);
                pda.SemanticAliases.Value = JoinAliases(pda.SemanticAliases.Value, new string[] { PMAP_PROP_HIDE_ALIAS_NEW });
                vault.PropertyDefOperations.UpdatePropertyDefAdmin(pda);
            }
            return pda;
        }

        // helper: remove all class property defs with given id
        public static void RemoveClassProperty(List<List<MFilesAPI.AssociatedPropertyDef>> classprops, int propid) {
            // In each inner list, only the first entry with a matching ID is removed, then the
            // loop moves to the next list. For example, [[5,7,5],[7]] with ID 5 becomes
            // [[7,5],[7]]. Breaking right after RemoveAt keeps the index from skipping an element.
            for (int idx=0; idx<classprops.Count; idx++) {
                for (int sub=0; sub<classprops[idx].Count; sub++) {
                    if (classprops[idx][sub].PropertyDef != propid) continue;
                    classprops[idx].RemoveAt(sub);
                    break;
                }
            }
        }

        // helper, find or create the class by its aliases
        // add the current custom property defs and the new aliases to an existing class
        // returns the ObjectClassAdmin
        private static ObjectClassAdmin UpdateClass(Vault vault, string name, int objecttype, string[] aliasesCreate, string[] aliasesUpdate) {
            // Tries the aliases in order and stops at the first one that resolves to a class.
            var classid = vault.ClassOperations.GetObjectClassIDByAlias(aliasesCreate[0]);
            int aliasIndex = 1;
            while (classid<0 && aliasIndex<aliasesCreate.Length) {
                classid = vault.ClassOperations.GetObjectClassIDByAlias(aliasesCreate[aliasIndex++]);
            }
            // No alias matched, so a new class is added with all the create aliases joined by ";".
            if (classid<0) {
                // add new
                var oca = new ObjectClassAdmin();
                oca.Name = name;
                oca.ObjectType = objecttype;
                oca.SemanticAliases.Value = String.Join(";", aliasesCreate);
                oca = vault.ClassOperations.AddObjectClassAdmin(oca);
                return oca;
            } else {
                // The admin object is what gets updated; the class object read next is used only
                // as the source of property defs.
                var oca = vault.ClassOperations.GetObjectClassAdmin(classid);

                // collect all current properties, add to list if not already in there
                var def = vault.ClassOperations.GetObjectClass(classid);
                // Copies non-built-in property defs from the class view into the admin object when
                // they are missing. M-Files collections are 1-based.
                for (int c = 1; c <= def.AssociatedPropertyDefs.Count; c++) {
                    var addpdef = def.AssociatedPropertyDefs[c];
                    // skip system property defs
                    if (addpdef.PropertyDef <= 999) continue;   
                    if (FindClassProp(oca.AssociatedPropertyDefs, addpdef)) continue;   // already in the class, leave it as is
                    oca.AssociatedPropertyDefs.Add(-1, addpdef);
                }

                // add aliases
                oca.SemanticAliases.Value = JoinAliases(oca.SemanticAliases.Value, aliasesUpdate);
                vault.ClassOperations.UpdateObjectClassAdmin(oca);
                return oca;
            }
        }

        // ------------------- static helpers ------------------------
        private static bool FindClassProp(AssociatedPropertyDefs pdefs, AssociatedPropertyDef apd) {
            // Matches on property def ID only, so an entry with other settings but the same ID
            // counts as present.
            for (int c = 1; c <= pdefs.Count; c++) {
                if (pdefs[c].PropertyDef != apd.PropertyDef) continue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits on ';' and compares each piece exactly, without trimming. For example, "A; B"
        /// contains " B" but does not match "B".
        /// </summary>
        private static bool FindAlias(string value, string[] aliases) {
            var aps = value.Split(';');
            foreach (var ap in aps) {
                if (aliases.Contains(ap))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// An empty value splits into one empty piece, so "" joined with ["X"] gives "X;" with a
        /// trailing empty entry.
        /// </summary>
        private static string JoinAliases(string value, string[] aliases) {
            return JoinAliases(value.Split(';'), aliases);
        }

        /// <summary>
        /// Returns all of aliasesB first, in their order, followed by each entry of aliasesA not
        /// already in aliasesB. For example, "PMAP_CLASS_FLOW_CHART" joined with
        /// ["M-Files.ProcessMaps.ObjClass.FlowChart"] gives
        /// "M-Files.ProcessMaps.ObjClass.FlowChart;PMAP_CLASS_FLOW_CHART". Duplicates within
        /// aliasesA itself are kept.
        /// </summary>
        private static string JoinAliases(string[] aliasesA, string[] aliasesB) {
            var joinAliases = new List<string>();
            for (int c = 0; c < aliasesB.Length; c++) {
                joinAliases.Add(aliasesB[c]);
            }
            for (int c = 0; c < aliasesA.Length; c++) {
                if (aliasesB.Contains(aliasesA[c])) continue;
                joinAliases.Add(aliasesA[c]);
            }
            // Joined with ";" and no spaces, so a rerun with the same inputs gives the same
            // string.
            return String.Join(";", joinAliases.ToArray());
        }

    }
}
