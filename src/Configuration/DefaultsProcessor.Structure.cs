/*
 * Applies default structure to a vault and to the app's configuration. It resolves object types,
 * views and property definitions by alias or identifier through defdata.AliasToGUID, and it
 * records each newly created object type or view there so that later deletes find it under the
 * same key. Properties are attached to or detached from the class being processed and mirrored
 * into mfmetasections under the current and previous section prefixes. Object types are added to
 * or removed from the symbol mappings of four method configurations.
 */
namespace RensaZo.Configuration
{
    using System;
    using System.Collections.Generic;
    using MFilesAPI;
    using MFiles.VAF;
    using MFiles.VAF.Common;
    using MFiles.VAF.Configuration;
    using MFiles.VAF.Configuration.Logging;
    using MFiles.VAF.Extensions;
    using Newtonsoft.Json;
    using MFiles.VAF.Configuration.AdminConfigurations;
    using RensaZo.Util;

    internal partial class DefaultsProcessor
    {
        /// <summary>
        /// When enabled, the property is attached to the class, given the next local index for the
        /// current section level and registered in mfmetasections. When disabled, it is only
        /// detached from the class. With no per-property config entry, DoCreate defaults to true.
        /// </summary>
        private static void ProcessMetaProp(Vault vault, DefaultsData defdata, MetadataPropertySection metasection, MetadataPropertySection metasectionOld, DefaultsMFMetaSections mfmetasections, MetadataProperty prop, bool enabled)
        {
            if (enabled)
            {
                int localid;
                string localname;
                PropertyDefAdmin prodef = PMapAliasToGUID.ResolvePropertyDefAdminByIdentifier(vault, defdata.AliasToGUID, prop.Identifier, true, false);
                if (prodef != null)
                {
                    DefaultsPropDef conf = defdata.PropDefs.ContainsKey(prop.Identifier.ToString()) ? defdata.PropDefs[prop.Identifier.ToString()] : null;
                    defdata.AssociateClassProperty(vault, prodef, conf != null ? conf.DoCreate : true);
                    // The post-increment hands out the counter's current value and advances it, so
                    // successive properties at the same level get consecutive indexes.
                    localid = defdata.IndexSectionProps[defdata.SectionLevel]++;
                    // A GUID identifier takes the first semantic alias as its local name, e.g.
                    // "A.Prop;B.Prop" gives "A.Prop". With no alias it falls back to the numeric
                    // property ID. Other identifiers use their own text.
                    if (prop.Identifier.IsGuid)
                    {
                        if (prodef.SemanticAliases.Value.Length > 0)
                        {
                            localname = prodef.SemanticAliases.Value.Split(new char[] { ';' })[0];
                        }
                        else
                        {
                            localname = prodef.PropertyDef.ID.ToString();
                        }
                    }
                    else
                    {
                        localname = prop.Identifier.ToString();
                    }
                    // Both keys are built as prefix + "." + acronym, and a null acronym becomes
                    // empty, e.g. prefix "P" gives "P.". Without an old section, the old key
                    // reuses the current section's acronym.
                    mfmetasections.EnsureProperty(defdata.SectionLevelPrefix + "." + (metasection.Acronym ?? ""), defdata.SectionLevelPrefixOld + "." + ((metasectionOld != null ? metasectionOld.Acronym : metasection.Acronym) ?? ""), localname, prop.Tooltip);
                    if (metasectionOld != null)
                    {
                        // Every old-section entry with this local name is removed, so the old
                        // section ends up holding only properties not handled in this pass.
                        metasectionOld.Properties.RemoveAll((MetadataProperty x) => x.Identifier.ToString() == localname);
                    }
                }
            }
            else
            {
                int propid = PMapAliasToGUID.ResolvePropertyDefIDByIdentifier(vault, defdata.AliasToGUID, prop.Identifier, true, true);
                // A negative ID means the identifier did not resolve, so there is nothing to
                // detach.
                if (propid >= 0)
                {
                    defdata.RemoveClassProperty(vault, propid);
                }
            }
        }
        
        /// <summary>
        /// The object mapping for objid supplies a list of symbol names for each of the four
        /// methods. If objid has no mapping, nothing changes.
        /// </summary>
        private static void FindOrCreateSymbolMappings(DefaultsData defdata, string objid, ObjType otLookup)
        {
            DefaultsObjectMapping objtypemapping;
            if (defdata.ObjectMappings.TryGetValue(objid, out objtypemapping))
            {
                FindOrCreateSymbolMappings(defdata.Config.BPMNCollaboration, objtypemapping.BPMNCollaboration, otLookup);
                FindOrCreateSymbolMappings(defdata.Config.FLOWChart, objtypemapping.FlowChart, otLookup);
                FindOrCreateSymbolMappings(defdata.Config.EPCDiagram, objtypemapping.EPCDiagram, otLookup);
                FindOrCreateSymbolMappings(defdata.Config.Portfolio, objtypemapping.Portfolio, otLookup);
            }
        }

        /// <summary>
        /// Find runs the predicate immediately, so capturing the loop index is sound. Names with no
        /// matching symbol are skipped, and only the first symbol with a given name is updated.
        /// </summary>
        private static void FindOrCreateSymbolMappings(MethodConfiguration method, string[] mappedSymbols, ObjType otLookup)
        {
            for (int i = 0; i < mappedSymbols.Length; i++)
            {
                Symbol symbol = method.Mappings.Symbols.Find((Symbol x) => x.Name == mappedSymbols[i]);
                if (symbol != null)
                {
                    FindOrCreateSymbolMapping(symbol, otLookup);
                }
            }
        }

        /// <summary>
        /// The entry is added only when no object type with the same GUID is present, so repeated
        /// runs do not create duplicates.
        /// </summary>
        private static void FindOrCreateSymbolMapping(Symbol symbol, ObjType otLookup)
        {
            ObjectType objtype = symbol.ObjectTypes.Find((ObjectType x) => x.Identifier.Guid == otLookup.GUID);
            if (objtype == null)
            {
                objtype = new ObjectType();
                objtype.Identifier = new MFIdentifier(otLookup.GUID);
                symbol.ObjectTypes.Add(objtype);
            }
        }

        /// <summary>
        /// Mirrors FindOrCreateSymbolMappings, walking the same four methods and symbol names but
        /// removing the object type instead.
        /// </summary>
        private static void FindAndRemoveSymbolMappings(DefaultsData defdata, string objid, ObjType otLookup)
        {
            DefaultsObjectMapping objtypemapping;
            if (defdata.ObjectMappings.TryGetValue(objid, out objtypemapping))
            {
                FindAndRemoveSymbolMappings(defdata.Config.BPMNCollaboration, objtypemapping.BPMNCollaboration, otLookup);
                FindAndRemoveSymbolMappings(defdata.Config.FLOWChart, objtypemapping.FlowChart, otLookup);
                FindAndRemoveSymbolMappings(defdata.Config.EPCDiagram, objtypemapping.EPCDiagram, otLookup);
                FindAndRemoveSymbolMappings(defdata.Config.Portfolio, objtypemapping.Portfolio, otLookup);
            }
        }

        private static void FindAndRemoveSymbolMappings(MethodConfiguration method, string[] mappedSymbols, ObjType otLookup)
        {
            for (int i = 0; i < mappedSymbols.Length; i++)
            {
                Symbol symbol = method.Mappings.Symbols.Find((Symbol x) => x.Name == mappedSymbols[i]);
                if (symbol != null)
                {
                    FindAndRemoveSymbolMapping(symbol, otLookup);
                }
            }
        }

        /// <summary>
        /// Removes only the first entry whose GUID matches.
        /// </summary>
        private static void FindAndRemoveSymbolMapping(Symbol symbol, ObjType otLookup)
        {
            ObjectType objtype = symbol.ObjectTypes.Find((ObjectType x) => x.Identifier.Guid == otLookup.GUID);
            if (objtype != null)
            {
                symbol.ObjectTypes.Remove(objtype);
            }
        }

        /// <summary>
        /// A negative ID means the alias is unknown: the type is created with the given singular
        /// and plural names, and its GUID is recorded under the alias. Otherwise the existing
        /// type's admin object is returned.
        /// </summary>
        private static ObjTypeAdmin CreateObjectType(Vault vault, DefaultsData defdata, string alias, string names, string namep)
        {
            int objtypeid = PMapAliasToGUID.ResolveObjectTypeIDByAlias(vault, defdata.AliasToGUID, alias, false, false);
            ObjTypeAdmin objtypeadmin;
            if (objtypeid < 0)
            {
                objtypeadmin = MFObjectOps.CreateObjectType(vault, alias, names, namep, false);
                PMapAliasToGUID.AddObjectType(defdata.AliasToGUID, alias, objtypeadmin.ObjectType.GUID);
            }
            else
            {
                objtypeadmin = vault.ObjectTypeOperations.GetObjectTypeAdmin(objtypeid);
            }
            return objtypeadmin;
        }

        /// <summary>
        /// Deletes only when the alias resolves to an ID of zero or more, so an unknown alias is a
        /// no-op.
        /// </summary>
        private static void DeleteObjectType(ILogger logger, Vault vault, DefaultsData defdata, string alias)
        {
            int objtypeid = PMapAliasToGUID.ResolveObjectTypeIDByAlias(vault, defdata.AliasToGUID, alias, false, true);
            if (objtypeid >= 0)
            {
                MFObjectOps.DeleteObjectType(logger, vault, vault.ObjectTypeOperations.GetObjectTypeAdmin(objtypeid));
            }
        }

        /// <summary>
        /// The view is named "All " plus the plural name, e.g. "Processes" gives "All Processes".
        /// It is recorded under alias + ".View", the key DeleteView resolves, and only when
        /// creation returns a view.
        /// </summary>
        private static View CreateView(Vault vault, DefaultsData defdata, string alias, ObjType objtype)
        {
            View view = MFViewOps.CreateViewForObjectType(vault, defdata.MFViews, defdata.MFViewPMapObjects, "All " + objtype.NamePlural, objtype);
            if (view != null)
            {
                PMapAliasToGUID.AddView(defdata.AliasToGUID, alias + ".View", view.GUID);
            }
            return view;
        }

        private static void DeleteView(Vault vault, DefaultsData defdata, string alias)
        {
            int viewid = PMapAliasToGUID.ResolveViewIDByAlias(vault, defdata.AliasToGUID, alias + ".View", true);
            if (viewid >= 0)
            {
                MFViewOps.DeleteView(vault, viewid);
            }
        }
        
        /// <summary>
        /// Each call makes a fresh random GUID, so calling twice for one section yields two
        /// entries. The identifier fills both Type and Acronym, and Acronym is what ProcessMetaProp
        /// puts into the section keys.
        /// </summary>
        private static MetadataPropertySection CreatePropertySection(List<MetadataPropertySection> metasections, Section section)
        {
            MetadataPropertySection localmetadata = new MetadataPropertySection();
            localmetadata.Type = section.GetIdentifier();
            localmetadata.GUID = Guid.NewGuid().ToString();
            localmetadata.Name = section.GetTitle();
            localmetadata.Acronym = section.GetIdentifier();
            localmetadata.Tooltip = section.GetTooltip();
            localmetadata.IsCollapsed = section.IsCollapsed();
            metasections.Add(localmetadata);
            return localmetadata;
        }

    }
}
