/*
 * Holds the current and previous configuration for the defaults processing and creates or removes
 * the vault metadata it describes. ConfigData pairs each configuration with its ProcessDefaults
 * and ProcessMetadata, and DefaultsData carries the vault admin objects and alias map that the
 * static helpers read and update. CreateMetaDefaultProp either fetches an existing property
 * definition or adds a new one (with its own value list when entries are given), and records each
 * new alias and GUID in the alias map. RemovePropertyDefByAlias undoes this for one alias in both
 * the vault and the metadata sections.
 */
using MFilesAPI;
using MFiles.VAF;
using MFiles.VAF.Configuration;
using MFiles.VAF.Extensions;
using MFiles.VAF.Configuration.Logging;
using MFiles.VAF.AppTasks;

using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;

using RensaZo.Util;
using static RensaZo.Util.MFPropertyOps;

namespace RensaZo.Configuration
{
    partial class DefaultsProcessor
    {
        /// <summary>
        /// Keeps the new and old configurations side by side so each section can be compared with
        /// its previous state. Both constructor arguments are dereferenced at once, so neither may
        /// be null.
        /// </summary>
        public class ConfigData
        {
            public RensaZoConfigurationV2 Config;
            public RensaZoConfigurationV2 ConfigOld;

            public Defaults Defaults;
            public ProcessMetadata Metadata;

            public Defaults DefaultsOld;
            public ProcessMetadata MetadataOld;

            /// <summary>
            /// Passed on unchanged as the alias map that the PMapAliasToGUID calls read and update.
            /// </summary>
            public object AliasToGUID;

            public ConfigData(RensaZoConfigurationV2 config, RensaZoConfigurationV2 configOld, object alias2guid)
            {
                Config = config;
                Defaults = config.ProcessDefaults;
                Metadata = config.ProcessMetadata;

                ConfigOld = configOld;
                DefaultsOld = configOld.ProcessDefaults;
                MetadataOld = configOld.ProcessMetadata;

                AliasToGUID = alias2guid;
            }
        }

        partial class DefaultsData
        {
            public DefaultsPropDefs PropDefs;
            public RensaZoConfigurationV2 Config;

            public View MFViewPMapObjects;

            public dynamic AliasToGUID;

            public NamedValues MFNamedValues;

            public ObjTypeAdmin ProcessMap;

            public ObjectClassesAdmin ProcessMapClasses;
            /// <summary>
            /// Tells whether the class admin objects above have been changed and still need to be
            /// saved.
            /// </summary>
            public bool ClassesChanged;
            public DefaultsMFMetaSections rootSection;

            private dynamic MetacardConfigPrimary;
            private dynamic MetacardConfigV2;

            private dynamic MetacardPropGroupsV2;
            /// <summary>
            /// Read-only access to the private property group data; callers cannot replace the
            /// object through this property.
            /// </summary>
            public dynamic PropertyGroupsV2 { get { return MetacardPropGroupsV2; } }

            public dynamic RensazoMetacardPrimary;
            public dynamic RensazoMetacardV2;

            public dynamic RensazoSecMetacardPrimary;
            public dynamic RensazoSecMetacardV2;

            public int SectionLevel { get { return seclevel; } }

            public Views MFViews;
        }

        /// <summary>
        /// Returns the vault property definition for one default. A predefined one is only fetched
        /// by ID and not added to the alias map, while a custom one is created and its GUID is
        /// stored under the alias prefix + "." + name. For example, prefix "P", prefixName "N" and
        /// name "Size" give the alias "P.Size" and, for a lookup with entries, the display name
        /// "N-Size".
        /// </summary>
        static PropertyDefAdmin CreateMetaDefaultProp(Vault vault, DefaultsData defdata, DefaultsPropDef pdef, PropertyDefAdmin pda, string prefix, string prefixName, string name)
        {
            PropertyDefAdmin retpda = null;

            switch (pdef.Type)
            {
                case DefaultsPropDef.PropType.Predefined:
                    // An existing definition is reused as is, so nothing is created or registered
                    // here.
                    retpda = vault.PropertyDefOperations.GetPropertyDefAdmin(pdef.PredefinedID);
                    break;
                case DefaultsPropDef.PropType.Custom:
                    switch (pdef.DataType)
                    {
                        case MFDataType.MFDatatypeLookup:
                        case MFDataType.MFDatatypeMultiSelectLookup:
                            retpda = new PropertyDefAdmin();

                            // With listed entries, a new value list is built just for this
                            // property; without them, the settings are copied from pda, which must
                            // then not be null.
                            if (pdef.VLEntries != null)
                            {
                                ObjTypeAdmin vladmin = new ObjTypeAdmin();
                                vladmin.ObjectType.NameSingular = name;
                                vladmin.ObjectType.NamePlural = name;
                                // The value list has its own alias namespace, separate from the
                                // property alias set further down.
                                vladmin.SemanticAliases.Value = "RensaZo.Property." + name;
                                vladmin = vault.ValueListOperations.AddValueListAdmin(vladmin);
                                // The list is registered before its items are added, so the map
                                // already holds its GUID if an item fails to be added.
                                PMapAliasToGUID.AddValueList(defdata.AliasToGUID, "RensaZo.Property." + name, vladmin.ObjectType.GUID);
                                // Items are added in array order, one call per entry.
                                for (int j = 0; j < pdef.VLEntries.Length; j++)
                                {
                                    var vi = new ValueListItem();
                                    vi.Name = pdef.VLEntries[j];
                                    vault.ValueListItemOperations.AddValueListItem(vladmin.ObjectType.ID, vi, true);
                                }

                                retpda.PropertyDef.Name = prefixName + "-" + name;
                                retpda.PropertyDef.BasedOnValueList = true;
                                retpda.PropertyDef.DataType = pdef.DataType;
                                // Links the property to the value list through the ID that the
                                // vault assigned when the list was added.
                                retpda.PropertyDef.ValueList = vladmin.ObjectType.ID;
                                retpda.PropertyDef.AllObjectTypes = true;
                                retpda.PropertyDef.ObjectsSearchableByThisProperty = true;
                            }
                            else
                            {
                                retpda.PropertyDef.Name = prefixName + "-" + pda.PropertyDef.Name;
                                retpda.PropertyDef.BasedOnValueList = pda.PropertyDef.BasedOnValueList;
                                retpda.PropertyDef.DataType = pda.PropertyDef.DataType;
                                retpda.PropertyDef.ValueList = pda.PropertyDef.ValueList;
                                retpda.PropertyDef.AllObjectTypes = pda.PropertyDef.AllObjectTypes;
                                retpda.PropertyDef.ObjectType = pda.PropertyDef.ObjectType;
                                retpda.PropertyDef.ObjectsSearchableByThisProperty = pda.PropertyDef.ObjectsSearchableByThisProperty;
                            }

                            retpda.SemanticAliases.Value = prefix + "." + name;

                            // The returned admin object replaces the local one so that the GUID
                            // read below is the one the vault assigned.
                            retpda = vault.PropertyDefOperations.AddPropertyDefAdmin(retpda, null);
                            break;
                        case MFDataType.MFDatatypeMultiLineText:
                            retpda = new PropertyDefAdmin();

                            // Unlike the lookup case, the display name comes from pdef.DisplayName
                            // rather than from name.
                            retpda.PropertyDef.Name = prefixName + "-" + pdef.DisplayName;
                            retpda.PropertyDef.DataType = pdef.DataType;

                            retpda.SemanticAliases.Value = prefix + "." + name;

                            retpda = vault.PropertyDefOperations.AddPropertyDefAdmin(retpda, null);
                            break;
                        default:
                            break;
                    }

                    PMapAliasToGUID.AddPropertyDef(defdata.AliasToGUID, prefix + "." + name, retpda.PropertyDef.GUID);
                    break;
            }

            return retpda;
        }

        /// <summary>
        /// Looks up the property definition's ID through the alias map, and when it exists, takes
        /// it off the classes before deleting it. The matching entries are then dropped from both
        /// metadata sections even if nothing was found in the vault, so the configuration no longer
        /// refers to the alias.
        /// </summary>
        static void RemovePropertyDefByAlias(ILogger logger, Vault vault, DefaultsData defdata, MetadataPropertySection metasectionOld, MetadataPropertySection metasection, string alias)
        {
            int id = PMapAliasToGUID.ResolvePropertyDefIDByAlias(vault, defdata.AliasToGUID, alias, false, true);
            // An ID of zero or below counts as not found, and no vault call is made.
            var pda = id > 0 ? vault.PropertyDefOperations.GetPropertyDefAdmin(id) : null;
            if (pda != null)
            {
                defdata.RemoveClassProperty(vault, pda);
                MFPropertyOps.RemovePropertyDef(logger, vault, pda);
            }

            if (metasection != null)
                metasection.Properties.RemoveAll(x => x.Identifier?.ToString() == alias);
            if (metasectionOld != null)
                metasectionOld.Properties.RemoveAll(x => x.Identifier?.ToString() == alias);
        }

        /// <summary>
        /// Appends each stored association back onto the class in list order; index -1 adds it at
        /// the end. This only changes the ObjectClassAdmin in memory, and nothing here writes to
        /// the vault.
        /// </summary>
        static void ReleaseClassProperties(ObjectClassAdmin oca, List<AssociatedPropertyDef> props)
        {
            for (int i = 0; i < props.Count; i++)
            {
                oca.AssociatedPropertyDefs.Add(-1, props[i]);
            }
        }
    }
}
