/*
 * Reconciles a new metadata card configuration against the previous one, creating, renaming or
 * removing vault property definitions and metadata card rule sections so the vault matches the new
 * layout. ProcessMetacard walks the top-level sections, and ProcessMetaSection recurses through
 * properties and subsections, pairing each new section with its old counterpart by GUID. Any old
 * section left unpaired is processed as disabled, which tears it down. All three methods share
 * state in DefaultsData: the current and old alias prefixes, the title prefixes, SectionLevel, the
 * per-level counters IndexSectionProps and IndexSectionPrio, rootSection and the AliasToGUID map.
 * EnterLevel and ExitLevel must stay paired, and saved prefixes are restored after each recursion.
 */
using MFiles.VAF.Extensions;
using MFilesAPI;
using Newtonsoft.Json.Linq;
using RensaZo.Util;
using System;
using System.Collections.Generic;

namespace RensaZo.Configuration
{
    partial class DefaultsProcessor
    {
        /// <summary>
        /// Places or removes one configured property in a metadata section. When enabled,
        /// predefined properties are re-inserted by built-in ID, and custom properties get a vault
        /// property definition that is reused, renamed or created under the alias prefix + "." +
        /// localstrid. When disabled, the entries and definitions are torn down.
        /// </summary>
        private static void ProcessDefaultsMetaProp(MFiles.VAF.Configuration.Logging.ILogger logger, Vault vault, DefaultsData defdata, DefaultProp prop, DefaultsPropDef pdef, DefaultsObjectData defobjdata, MetadataPropertySection metasection, MetadataPropertySection metasectionOld, string prefix, string prefixOld, string prefixName, bool enabled)
        {
            // The default property definitions of the current, predefined and old predefined
            // object types. Each is null when defobjdata or that object type is null.
            PropertyDefAdmin pda = defobjdata != null && defobjdata.OTADefault != null ? MFPropertyOps.GetPropertyDefAdmin(logger, vault, defobjdata.OTADefault.ObjectType.DefaultPropertyDef) : null;
            PropertyDefAdmin predefinedPda = defobjdata != null && defobjdata.OTAPredefined != null ? MFPropertyOps.GetPropertyDefAdmin(logger, vault, defobjdata.OTAPredefined.ObjectType.DefaultPropertyDef) : null;
            PropertyDefAdmin predefinedOldPda = defobjdata != null && defobjdata.OTAPredefinedOld != null ? MFPropertyOps.GetPropertyDefAdmin(logger, vault, defobjdata.OTAPredefinedOld.ObjectType.DefaultPropertyDef) : null;
            // The caller's flag and the property's own flag must both be true, or the else branch
            // removes the property.
            if (enabled && prop.Enabled)
            {
                switch (pdef.Type)
                {
                    case DefaultsPropDef.PropType.Predefined:
                        // A negative PredefinedID means there is no built-in definition, so
                        // nothing is inserted.
                        PropertyDefAdmin builtInPda = pdef.PredefinedID >= 0 ? vault.PropertyDefOperations.GetPropertyDefAdmin(pdef.PredefinedID) : null;
                        if (builtInPda != null)
                        {
                            // Entries match on the string form of Identifier. All duplicates are
                            // removed and only the first is reinserted, so its existing settings
                            // survive while its position is renumbered.
                            List<MetadataProperty> mplist = metasection.Properties.FindAll(x => x.Identifier.ToString() == pdef.PredefinedID.ToString());
                            metasection.Properties.RemoveAll(x => x.Identifier.ToString() == pdef.PredefinedID.ToString());
                            MetadataProperty mp = mplist.Count > 0 ? mplist[0] : null;
                            if (mp == null) mp = new MetadataProperty() { Identifier = pdef.PredefinedID, Tooltip = (defobjdata != null && defobjdata.DefObj != null ? defobjdata.DefObj.Description : "") };
                            // Inserts at the level's running counter and advances it. For example,
                            // with IndexSectionProps[level] at 2, the entry lands at index 2 and
                            // the counter becomes 3.
                            metasection.Properties.Insert(defdata.IndexSectionProps[defdata.SectionLevel]++, mp);
                        }
                        break;

                    case DefaultsPropDef.PropType.Custom:
                        bool altSourceExists = false;
                        // With a predefined source, the property lives under the "Predefined-"
                        // alias, so any plain-alias definition is removed. If the old predefined
                        // source differs, its definition is removed too and altSourceExists forces
                        // a fresh one. Without a predefined source, the "Predefined-" variant is
                        // removed instead.
                        if (predefinedPda != null)
                        {
                            if (pda != null) RemovePropertyDefByAlias(logger, vault, defdata, metasectionOld, metasection, prefixOld + "." + pdef.Identifier);
                            if (predefinedOldPda != null && !predefinedOldPda.Equals(predefinedPda))
                            {
                                RemovePropertyDefByAlias(logger, vault, defdata, metasectionOld, metasection, prefixOld + ".Predefined-" + pdef.Identifier);
                                altSourceExists = true;
                            }
                        }
                        else RemovePropertyDefByAlias(logger, vault, defdata, metasectionOld, metasection, prefixOld + ".Predefined-" + pdef.Identifier);
                        // For example, Identifier "Amount" with a predefined source gives
                        // "Predefined-Amount", and with prefix "P" the alias
                        // "P.Predefined-Amount".
                        string localstrid = predefinedPda != null ? "Predefined-" + pdef.Identifier : pdef.Identifier;
                        // Looks up the existing definition under the old prefix. The lookup is
                        // skipped with -1 when altSourceExists, so a new definition is created,
                        // and any result of 0 or less counts as none.
                        int oldPropID = !altSourceExists ? PMapAliasToGUID.ResolvePropertyDefIDByAlias(vault, defdata.AliasToGUID, prefixOld + "." + localstrid, false, false) : -1;
                        PropertyDefAdmin customPda = oldPropID > 0 ? vault.PropertyDefOperations.GetPropertyDefAdmin(oldPropID) : null;
                        // A new definition is based on the predefined default property definition
                        // when one exists, otherwise on the current one.
                        if (customPda == null) customPda = CreateMetaDefaultProp(vault, defdata, pdef, predefinedPda != null ? predefinedPda : pda, prefix, prefixName, localstrid);
                        else
                        if (prefixOld + "." + localstrid != prefix + "." + localstrid)
                        {
                            customPda.PropertyDef.Name = prefixName + "-" + localstrid;
                            customPda.SemanticAliases.Value = prefix + "." + localstrid;
                            vault.PropertyDefOperations.UpdatePropertyDefAdmin(customPda, null);
                            PMapAliasToGUID.RemovePropertyDef(defdata.AliasToGUID, prefixOld + "." + localstrid);
                            PMapAliasToGUID.AddPropertyDef(defdata.AliasToGUID, prefix + "." + localstrid, customPda.PropertyDef.GUID);
                        }
                        // Creation can still yield null, in which case no card entry is added.
                        if (customPda != null)
                        {
                            // The entry is found under its old identifier and removed from both
                            // sections. The later disabled pass over the old section's remaining
                            // properties therefore no longer sees it.
                            List<MetadataProperty> mplist = metasection.Properties.FindAll(x => x.Identifier.ToString() == prefixOld + "." + localstrid);
                            metasection.Properties.RemoveAll(x => x.Identifier.ToString() == prefixOld + "." + localstrid);
                            if (metasectionOld != null) metasectionOld.Properties.RemoveAll(x => x.Identifier.ToString() == prefixOld + "." + localstrid);
                            MetadataProperty mp = mplist.Count > 0 ? mplist[0] : null;
                            if (mp == null) mp = new MetadataProperty() { Identifier = prefix + "." + localstrid, Tooltip = (defobjdata != null && defobjdata.DefObj != null ? defobjdata.DefObj.Description : "") };
                            else mp.Identifier = prefix + "." + localstrid;
                            metasection.Properties.Insert(defdata.IndexSectionProps[defdata.SectionLevel]++, mp);
                            // Records the configured definition under its new alias.
                            defdata.PropDefs[prefix + "." + localstrid] = pdef;
                        }
                        break;
                }
            }
            else
            {
                switch (pdef.Type)
                {
                    // Disabled predefined properties are only dropped from the card sections; the
                    // built-in definition stays.
                    case DefaultsPropDef.PropType.Predefined:
                        if (metasection != null) metasection.Properties.RemoveAll(x => x.Identifier.ToString() == pdef.PredefinedID.ToString());
                        if (metasectionOld != null) metasectionOld.Properties.RemoveAll(x => x.Identifier.ToString() == pdef.PredefinedID.ToString());
                        break;

                    case DefaultsPropDef.PropType.Custom:
                        // Both alias variants are removed because it is not known which one was in
                        // use, and the plain alias is also dropped from the alias map.
                        RemovePropertyDefByAlias(logger, vault, defdata, metasectionOld, metasection, prefixOld + "." + pdef.Identifier);
                        RemovePropertyDefByAlias(logger, vault, defdata, metasectionOld, metasection, prefixOld + ".Predefined-" + pdef.Identifier);
                        PMapAliasToGUID.RemovePropertyDef(defdata.AliasToGUID, prefixOld + "." + pdef.Identifier);
                        if (pdef.VLEntries != null)
                        {
                            // The value list alias uses the fixed "RensaZo.Property." form,
                            // independent of the section prefix. The list is removed only when the
                            // alias resolves to an ID of 0 or more.
                            int oldVLID = PMapAliasToGUID.ResolveValueListIDByAlias(vault, defdata.AliasToGUID, "RensaZo.Property." + pdef.Identifier, true);
                            if (oldVLID >= 0) vault.ValueListOperations.RemoveValueListAdmin(oldVLID);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Resets the alias prefixes, enters the root level and processes each new section. Matched
        /// old sections are removed from metaOld.Sections itself, so what remains are sections that
        /// exist only in the old layout.
        /// </summary>
        private static void ProcessMetacard(Vault vault, DefaultsData defdata, DefaultsMetadata defmeta, ProcessMetadata meta, ProcessMetadata metaOld)
        {
            List<MetadataPropertySection> sections = meta.Sections;
            List<MetadataPropertySection> sectionsOld = metaOld != null ? metaOld.Sections : null;
            defdata.SectionLevelPrefix = @"RensaZo.Section";
            defdata.SectionLevelPrefixOld = @"RensaZo.Section";
            // Root level has no parent rules. It is balanced by ExitLevel after both loops.
            defdata.EnterLevel(null, null, true);
            for (int idx = 0; idx < sections.Count; idx++)
            {
                MetadataPropertySection section = sections[idx];
                MetadataPropertySection sectionOld = sectionsOld?.Find(x => x.GUID == section.GUID);
                ProcessMetaSection(vault, defdata, section, sectionOld, true);
                if (sectionOld != null) sectionsOld.Remove(sectionOld);
            }
            // Old-only sections are processed with enabled false, which removes their properties
            // and rule sections.
            if (sectionsOld != null) for (int idx = 0; idx < sectionsOld.Count; idx++)
            {
                MetadataPropertySection section = sectionsOld[idx];
                ProcessMetaSection(vault, defdata, section, null, false);
            }
            defdata.ExitLevel();
        }
        /// <summary>
        /// Handles one section: its rule group at top level, its properties, then its subsections
        /// one level deeper with extended prefixes. Rules are finalised at top level once the whole
        /// subtree is done.
        /// </summary>
        private static void ProcessMetaSection(Vault vault, DefaultsData defdata, MetadataPropertySection metasection, MetadataPropertySection metasectionOld, bool enabled)
        {
            // Only top-level sections get their own rule object, built from the level-0 rule sets,
            // with the old acronym falling back to the new one. Nested sections reuse rootSection,
            // set after the parent's properties.
            DefaultsMFMetaSections MFRuleSetV2 = defdata.SectionLevel != 0 ? defdata.rootSection : new DefaultsMFMetaSections(defdata, defdata.MFRuleSetPrimary[0], defdata.MFRuleSetV2[0], defdata.SectionLevelPrefix, metasection.Acronym, defdata.SectionLevelPrefixOld, metasectionOld != null ? metasectionOld.Acronym : metasection.Acronym);
            // Group priority is 1000 plus the sibling counter, so the third top-level section
            // (counter 2) gets 1002.
            if (enabled && defdata.SectionLevel == 0)
            {
                MFRuleSetV2.EnsureSections(vault, defdata);
                MFRuleSetV2.CreateGroup();
                MFRuleSetV2.ApplyGroupSettings(defdata.SectionLevel == 0 ? metasection.Name : defdata.SectionTitlePrefix + " - " + metasection.Name, 1000 + defdata.IndexSectionPrio[defdata.SectionLevel], metasection);
            }
            // Restarts insertion numbering so this section's properties are placed from index 0.
            defdata.IndexSectionProps[defdata.SectionLevel] = 0;
            for (int idx = 0; idx < metasection.Properties.Count; idx++) ProcessMetaProp(vault, defdata, metasection, metasectionOld, MFRuleSetV2, metasection.Properties[idx], enabled);
            // Properties still left in the old section are processed as disabled and removed.
            if (metasectionOld != null) for (int idx = 0; idx < metasectionOld.Properties.Count; idx++) ProcessMetaProp(vault, defdata, metasectionOld, null, MFRuleSetV2, metasectionOld.Properties[idx], false);
            if (defdata.SectionLevel == 0) defdata.rootSection = MFRuleSetV2;

            List<MetadataPropertySection> subSections = metasection.SubSections;
            List<MetadataPropertySection> subSectionsOld = metasectionOld != null ? metasectionOld.SubSections : null;
            // Saves all four prefixes so they can be restored after the recursion. With prefix
            // "RensaZo.Section" and acronym "GEN" the child prefix becomes "RensaZo.Section.GEN",
            // and titles chain as "General - Details".
            string prefix = defdata.SectionLevelPrefix;
            string prefixTitle = defdata.SectionTitlePrefix;
            string prefixOld = defdata.SectionLevelPrefixOld;
            string prefixTitleOld = defdata.SectionTitlePrefixOld;
            defdata.SectionLevelPrefix = prefix + "." + metasection.Acronym;
            defdata.SectionTitlePrefix = defdata.SectionLevel == 0 ? metasection.Name : prefixTitle + " - " + metasection.Name;
            defdata.SectionLevelPrefixOld = prefixOld + "." + (metasectionOld != null ? metasectionOld.Acronym : metasection.Acronym);
            defdata.SectionTitlePrefixOld = defdata.SectionLevel == 0 ? (metasectionOld != null ? metasectionOld.Name : metasection.Name) : prefixTitleOld + " - " + (metasectionOld != null ? metasectionOld.Name : metasection.Name);

            // Subsections run one level deeper under this section's rules. The matching ExitLevel
            // comes before the prefixes are restored.
            defdata.EnterLevel(MFRuleSetV2.rulePri, MFRuleSetV2.ruleV2, true);
            defdata.IndexSectionProps[defdata.SectionLevel] = 0;
            if (subSections != null) for (int idx = 0; idx < subSections.Count; idx++)
                {
                    MetadataPropertySection subSection = subSections[idx];
                    // Matched old subsections are removed from the old section's list, so the
                    // second loop tears down only old-only subsections.
                    MetadataPropertySection subSectionOld = subSectionsOld?.Find(x => x.GUID == subSection.GUID);
                    ProcessMetaSection(vault, defdata, subSection, subSectionOld, enabled);
                    if (subSectionOld != null) subSectionsOld.Remove(subSectionOld);
                }
            if (subSectionsOld != null) for (int idx = 0; idx < subSectionsOld.Count; idx++)
                {
                    MetadataPropertySection subSection = subSectionsOld[idx];
                    ProcessMetaSection(vault, defdata, subSection, null, false);
                }
            defdata.ExitLevel();

            defdata.SectionLevelPrefix = prefix;
            defdata.SectionTitlePrefix = prefixTitle;
            defdata.SectionLevelPrefixOld = prefixOld;
            defdata.SectionTitlePrefixOld = prefixTitleOld;

            // An empty top-level section with no subsections loses its rule group.
            if (defdata.SectionLevel == 0 && metasection.Properties.Count == 0 && (subSections == null || subSections.Count == 0)) MFRuleSetV2.RemoveGroup();
            // Advances the priority counter for the next sibling at this level.
            defdata.IndexSectionPrio[defdata.SectionLevel]++;
            // For an enabled top-level section, unused properties are pruned and the sections
            // submitted only after the whole subtree has been processed. Disabled sections have
            // their rule sections removed instead.
            if (enabled)
            {
                if (metasectionOld != null) for (int idx = 0; idx < metasectionOld.Properties.Count; idx++) ProcessMetaProp(vault, defdata, metasectionOld, null, MFRuleSetV2, metasectionOld.Properties[idx], false);
                if (defdata.SectionLevel == 0)
                {
                    MFRuleSetV2.RemoveUnusedProperties();
                    MFRuleSetV2.SubmitSections(defdata);
                }
            }
            else
            {
                MFRuleSetV2.RemoveSections(defdata);
            }
        }
    }
}
