/*
 * Applies the configured default objects and metadata sections to a vault, then submits the
 * collected changes. Process drives the sequence: object types are resolved or created in cycle 1,
 * the metadata-card defaults are processed, and the objects are revisited in cycle 2 to remove
 * mappings, views and types that are no longer in use. A shared DefaultsData instance carries
 * object records, property definitions, level counters and title prefixes between these steps.
 * Metadata sections are walked recursively, and each level's prefixes are saved and restored
 * around its subsections.
 */
using System;
using System.Collections.Generic;
using MFilesAPI;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.Logging;
using RensaZo.Util;

namespace RensaZo.Configuration
{
    internal partial class DefaultsProcessor
    {
        public static void Process(
            ILogger logger, Vault vault, ConfigData cdata
        ) {
            // With no defaults section, nothing is initialised or submitted.
            if (cdata.Defaults == null)
                return;
            var defdata = new DefaultsData();
            defdata.Init(vault, cdata.Config, cdata.AliasToGUID);
            // Cycle 1 must run before the metadata steps, because section processing reads the
            // object records created here from defdata.ObjectData.
            ProcessDefaultsObjects(
                logger, vault, defdata, cdata.Defaults.Objects,
                cdata.DefaultsOld.Objects, 1, cdata.Defaults.Enabled
            );
            ProcessDefaultsMetacard(logger, vault, defdata,
                cdata.Defaults.Metadata, cdata.Metadata, cdata.MetadataOld,
                cdata.Defaults.Enabled
            );
            ProcessMetacard(vault, defdata, cdata.Defaults.Metadata,
                cdata.Metadata, cdata.MetadataOld);
            // Cycle 2 reuses the records from cycle 1, so removals happen only after the metadata
            // steps have run.
            ProcessDefaultsObjects(logger, vault, defdata, cdata.Defaults.Objects,
                cdata.DefaultsOld.Objects, 2, cdata.Defaults.Enabled
            );
            defdata.Submit(vault);
        }

        private static void ProcessDefaultsObjects(
            ILogger logger, Vault vault, DefaultsData defdata,
            DefaultObjects defobjs, DefaultObjects defobjsOld, int cycle,
            bool enabled
        ) {
            if (defobjs == null)
                return;
            var defobjnames = defobjs.GetObjects();
            // The parent flag is ANDed with the collection's own flag, so disabling the whole
            // collection disables every object in it.
            for (int i = 0; i < defobjnames.Length; i++)
                ProcessDefaultObject(logger, vault, defdata,
                    defobjs.GetObject(defobjnames[i]),
                    defobjsOld.GetObject(defobjnames[i]), defobjnames[i],
                    cycle, enabled && defobjs.Enabled
                );
        }

        private static DefaultsObjectData ProcessDefaultObject(
            ILogger logger, Vault vault, DefaultsData defdata,
            DefaultObject defobj, DefaultObject defobjOld, string objid,
            int cycle, bool enabled
        ) {
            DefaultsObjectData objdata = null;
            // The record is created on the first cycle and found again on the second, so values
            // resolved in cycle 1, such as OTAPredefined, are still available in cycle 2.
            if (!defdata.ObjectData.TryGetValue(objid, out objdata)) {
                objdata = new DefaultsObjectData(defobj);
                defdata.ObjectData[objid] = objdata;
            }
            if (enabled && defobj.Enabled) {
                objdata.Enabled = true;
                switch (cycle) {
                case 1:
                    if (!defobj.PredefinedObject.IsEmpty) {
                        // If the predefined object type cannot be resolved, OTAPredefined stays
                        // null and the code falls back to creating its own type under the alias.
                        // If it does resolve, only an existing alias type is looked up, and
                        // nothing is created.
                        objdata.OTAPredefined = PMapAliasToGUID.ResolveObjectTypeAdminByIdentifier(
                            vault, defdata.AliasToGUID,
                            defobj.PredefinedObject, true, false
                        );
                        objdata.OTADefault = objdata.OTAPredefined == null
                            ? CreateObjectType(vault, defdata,
                                defobj.Alias, defobj.NameSingular, defobj.NamePlural)
                            : PMapAliasToGUID.ResolveObjectTypeAdminByAlias(
                                vault, defdata.AliasToGUID, defobj.Alias, false, false
                            );
                        // When the predefined identifier resolves to the same type as the alias,
                        // it is treated as the own type. Clearing OTAPredefined lets cycle 2 skip
                        // deleting that type.
                        if (objdata.OTAPredefined != null && objdata.OTAPredefined
                            .Equals(objdata.OTADefault)) {
                            objdata.OTAPredefined = null;
                        }
                    } else {
                        objdata.OTADefault = CreateObjectType(vault, defdata,
                            defobj.Alias, defobj.NameSingular, defobj.NamePlural);
                    }
                    if (defobjOld != null && !defobjOld.PredefinedObject.IsEmpty) {
                        objdata.OTAPredefinedOld = MFConfiguration.ResolveObjTypeAdmin(
                            vault, defobjOld.PredefinedObject
                        );
                    }
                    // The predefined type is used only when it was configured and resolved;
                    // otherwise the own alias type is used.
                    var objtype = !defobj.PredefinedObject.IsEmpty &&
                        objdata.OTAPredefined != null ? objdata
                        .OTAPredefined.ObjectType : objdata.OTADefault.ObjectType;
                    FindOrCreateSymbolMappings(defdata, objid, objtype);
                    // When the predefined identifier has changed between the old and the new
                    // configuration, the stale "Predefined" view is deleted before a new one is
                    // created.
                    if (!defobj.PredefinedObject.IsEmpty &&
                        defobjOld != null && !defobjOld.PredefinedObject.IsEmpty &&
                        objdata.OTAPredefined != null && objdata.OTAPredefinedOld != null &&
                        !defobj.PredefinedObject.Equals(defobjOld.PredefinedObject)
                    ) {
                        DeleteView(vault, defdata, defobj.Alias + "Predefined");
                    }
                    // The view name tracks the chosen type. For example, alias "Customer" with a
                    // resolved predefined type gives the view "CustomerPredefined", and otherwise
                    // the view "Customer".
                    CreateView(vault, defdata, defobj.PredefinedObject.IsEmpty ||
                        objdata.OTAPredefined == null ? defobj.Alias : defobj.Alias +
                        "Predefined", objtype);
                    break;
                case 2:
                    // A predefined type is now in use, so the alias type's mappings, view and
                    // object type are no longer needed.
                    if (!defobj.PredefinedObject.IsEmpty && objdata.OTAPredefined != null) {
                        if (objdata.OTADefault != null) {
                            FindAndRemoveSymbolMappings(defdata, objid,
                                objdata.OTADefault.ObjectType);
                        }
                        DeleteView(vault, defdata, defobj.Alias);
                        DeleteObjectType(logger, vault, defdata, defobj.Alias);
                    }
                    // When the predefined identifier was removed from the configuration, the old
                    // predefined type's mappings and its view are dropped.
                    if (defobj.PredefinedObject.IsEmpty &&
                        objdata.OTAPredefinedOld != null) {
                        FindAndRemoveSymbolMappings(defdata, objid,
                            objdata.OTAPredefinedOld.ObjectType);
                        DeleteView(vault, defdata, defobj.Alias + "Predefined");
                    }
                    if (!defobj.PredefinedObject.IsEmpty &&
                        defobjOld != null && !defobjOld.PredefinedObject.IsEmpty &&
                        objdata.OTAPredefined != null && objdata.OTAPredefinedOld != null &&
                        !defobj.PredefinedObject.Equals(defobjOld.PredefinedObject)
                    ) {
                        FindAndRemoveSymbolMappings(defdata, objid,
                            objdata.OTAPredefinedOld.ObjectType);
                    }
                    break;
                }
            } else {
                // On the disabled path, cycle 1 only resolves existing types and never creates
                // one. Both the current and the old predefined types are looked up here through
                // the alias map.
                objdata.Enabled = false;
                switch (cycle) {
                case 1:
                    if (!defobj.PredefinedObject.IsEmpty) {
                        objdata.OTAPredefined = PMapAliasToGUID.ResolveObjectTypeAdminByIdentifier(
                            vault, defdata.AliasToGUID,
                            defobj.PredefinedObject, true, false
                        );
                    }
                    if (defobjOld != null && !defobjOld.PredefinedObject.IsEmpty) {
                        objdata.OTAPredefinedOld = PMapAliasToGUID.ResolveObjectTypeAdminByIdentifier(
                            vault, defdata.AliasToGUID,
                            defobjOld.PredefinedObject, true, false
                        );
                    }
                    objdata.OTADefault = PMapAliasToGUID.ResolveObjectTypeAdminByAlias(
                        vault, defdata.AliasToGUID, defobj.Alias, false, false
                    );
                    break;
                // A disabled object loses its mappings and both possible views, and its alias
                // object type is deleted.
                case 2:
                    if (objdata.OTADefault != null)
                        FindAndRemoveSymbolMappings(defdata, objid,
                            objdata.OTADefault.ObjectType);
                    if (objdata.OTAPredefined != null)
                        FindAndRemoveSymbolMappings(defdata, objid,
                            objdata.OTAPredefined.ObjectType);
                    DeleteView(vault, defdata, defobj.Alias);
                    DeleteView(vault, defdata, defobj.Alias + "Predefined");
                    DeleteObjectType(logger, vault, defdata, defobj.Alias);
                    break;
                }
            }
            return objdata;
        }

        private static void ProcessDefaultsMetacard(
            ILogger logger, Vault vault, DefaultsData defdata,
            DefaultsMetadata defmeta, ProcessMetadata meta,
            ProcessMetadata metaOld,
            bool enabled
        ) {
            if (defmeta == null)
                return;
            // Both the current and the old level prefixes start from the same root, so names
            // derived from the old configuration line up with the new ones at the top level.
            defdata.SectionLevelPrefix
                = defdata.SectionLevelPrefixOld
                = "RensaZo.Section";
            defdata.EnterLevel();
            var sections = defmeta.GetSections();
            for (int i = 0; i < sections.Length; i++) {
                ProcessDefaultsMetaSection(logger, vault, defdata,
                    defmeta.GetSection(sections[i]), meta.Sections,
                    metaOld.Sections,
                    enabled && defmeta.Enabled
                );
            }
            defdata.ExitLevel();
        }

        private static void ProcessDefaultsMetaSection(
            ILogger logger, Vault vault, DefaultsData defdata,
            Section section,
            List<MetadataPropertySection> metasections,
            List<MetadataPropertySection> metasectionsOld,
            bool enabled
        ) {
            // The matching metadata section is found by comparing its Type with the section
            // identifier. metasectionsOld can be null when the parent had no old section.
            var metasection = metasections.Find(
                x => x.Type == section.GetIdentifier()
            );
            var metasectionOld = metasectionsOld == null ? null :
                metasectionsOld.Find(x => x.Type == section.GetIdentifier());
            // When no metadata section exists, the acronym falls back to the identifier. For
            // example, section "Main" with no metadata section gives the level prefix
            // "RensaZo.Section.Main".
            var sectionacronym = metasection == null ? section.GetIdentifier()
                : metasection.Acronym;
            var sectionacronymOld = metasectionOld == null
                ? section.GetIdentifier() : metasectionOld.Acronym;
            var propnames = section.GetProperties();
            // A missing metadata section is created only when the section is effectively enabled,
            // so disabled sections never add new entries.
            if (enabled && section.Enabled && metasection == null) {
                metasection = CreatePropertySection(metasections, section);
            }
            defdata.IndexSectionProps[defdata.SectionLevel] = 0;
            for (int i = 0; i < propnames.Length; i++) {
                var prop = section.GetProperty(propnames[i]);
                // A property's definition is looked up by its name. When that definition has a
                // target, the object record is looked up under the same name, so the property name
                // also serves as the object id.
                var propdata = defdata.PropDefs[propnames[i]];
                bool hastarget = propdata.HasTarget;
                var objdata = hastarget
                    ? defdata.ObjectData[propnames[i]] : null;
                // The property title prefix joins the inherited prefix and this section's acronym
                // with "-". For example, "A" and "B" give "A-B", and an empty prefix gives "B". A
                // property is enabled only if its section is enabled and any target object is also
                // enabled.
                ProcessDefaultsMetaProp(logger, vault, defdata, prop, propdata,
                    objdata, metasection, metasectionOld,
                    defdata.SectionLevelPrefix + "." + sectionacronym,
                    defdata.SectionLevelPrefixOld + "." + sectionacronymOld,
                    defdata.PropTitlePrefix.Length > 0 ? defdata.PropTitlePrefix +
                        "-" + sectionacronym : sectionacronym,
                    enabled && section.Enabled &&
                        (!hastarget || objdata.Enabled)
                );
            }
            // Subsections are processed only when a metadata section exists for them to attach to.
            if (metasection != null) {
                string sectionlevelprefixsav = defdata.SectionLevelPrefix;
                string sectiontitleprefixsav = defdata.SectionTitlePrefix;
                string proptitleprefixsav = defdata.PropTitlePrefix;
                string sectionlevelprefixoldsav = defdata.SectionLevelPrefixOld;
                string sectiontitleprefixoldsav = defdata.SectionTitlePrefixOld;
                string proptitleprefixoldsav = defdata.PropTitlePrefixOld;

                defdata.SectionLevelPrefix = sectionlevelprefixsav + "."
                    + sectionacronym;
                // At the top level the section title is the name alone. Deeper levels append " - "
                // and the name to the parent's title.
                defdata.SectionTitlePrefix = defdata.SectionLevel == 0
                    ? metasection.Name : (sectiontitleprefixsav + " - "
                    + metasection.Name);
                defdata.PropTitlePrefix = proptitleprefixsav
                    .Length > 0 ? (proptitleprefixsav + "-" + sectionacronym)
                        : sectionacronym;
                defdata.SectionLevelPrefixOld = sectionlevelprefixoldsav
                    + "." + sectionacronymOld;
                // The old title uses the old section's name when there is one, and otherwise falls
                // back to the current name.
                defdata.SectionTitlePrefixOld = defdata.SectionLevel == 0 ?
                    (metasectionOld == null ? metasection.Name :
                        metasectionOld.Name) : (sectiontitleprefixoldsav + " - "
                        + (metasectionOld == null ? metasection.Name :
                        metasectionOld.Name));
                defdata.PropTitlePrefixOld = proptitleprefixoldsav.Length > 0
                    ? (proptitleprefixoldsav + "-" + sectionacronymOld) :
                        sectionacronymOld;
                // Restoring the six saved prefixes after the recursive calls ensures sibling
                // sections see this level's prefixes, not the ones extended for the children.
                defdata.EnterLevel();
                var subsections = section.GetSubSections();
                defdata.IndexSectionProps[defdata.SectionLevel] = 0;
                for (int j = 0; j < subsections.Length; j++) {
                    ProcessDefaultsMetaSection(logger, vault, defdata,
                        section.GetSubSection(subsections[j]),
                        metasection.SubSections,
                        metasectionOld == null ? null :
                            metasectionOld.SubSections,
                        enabled && section.Enabled
                    );
                }
                defdata.ExitLevel();
                defdata.SectionLevelPrefix = sectionlevelprefixsav;
                defdata.SectionTitlePrefix = sectiontitleprefixsav;
                defdata.PropTitlePrefix = proptitleprefixsav;
                defdata.SectionLevelPrefixOld = sectionlevelprefixoldsav;
                defdata.SectionTitlePrefixOld = sectiontitleprefixoldsav;
                defdata.PropTitlePrefixOld = proptitleprefixoldsav;
            }
            defdata.IndexSectionPrio[defdata.SectionLevel]++;
            // Enabled sections are moved to the running position for this level, which is then
            // advanced. For example, with the position at 0, list [X, S, Y] becomes [S, X, Y] and
            // the position becomes 1. This puts enabled sections in configuration order at the
            // front.
            if (enabled && section.Enabled) {
                metasections.Remove(metasection);
                metasections.Insert(defdata.IndexSection[
                    defdata.SectionLevel]++, metasection);
            } else {
                // A disabled section is taken out of the metadata list.
                if (metasections != null)
                    metasections.Remove(metasection);
            }
        }
    }
}
