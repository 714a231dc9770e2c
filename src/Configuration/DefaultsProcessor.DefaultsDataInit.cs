/*
 * Loads the vault state the defaults processor works from, and makes sure the metadata card
 * configuration holds a hidden "RensaZo" section with a nested "RensaZo.Sections" section in both
 * the primary and v2 rule sets. Init resolves the process-map object type and its classes, then
 * reads both JSON rule sets from named value storage. Any missing document, rules container,
 * property group list or section is created and linked in. Primary entries are keyed by the GUID
 * of the matching v2 rule, so each v2 section is settled before its primary counterpart is looked
 * up.
 */
using System;
using System.Collections.Generic;
using MFilesAPI;
using MFiles.VAF.Configuration;
using Newtonsoft.Json.Linq;
using RensaZo.Util;

namespace RensaZo.Configuration {
    partial class DefaultsProcessor {
        private partial class DefaultsData {
            /// <summary>
            /// Fields are filled in dependency order: PropDefs needs AliasToGUID, and the
            /// process-map view lookup needs Config and MFViews already set.
            /// </summary>
            public void Init(Vault vault, RensaZoConfigurationV2 config, dynamic alias2guid) {
                AliasToGUID = alias2guid;
                PropDefs = new DefaultsPropDefs(vault, AliasToGUID);
                Config = config;
                MFViews = vault.ViewOperations.GetViewsAdmin(true, vault.CurrentLoggedInUserID);
                MFViewPMapObjects = ViewManager.LookupPMapObjectsView(Config, MFViews);

                // The resolved process-map type supplies the object type ID that the class lookup
                // on the next step needs.
                ProcessMap = PMapAliasToGUID.ResolveObjectTypeAdminByAlias(vault, AliasToGUID, ObjectTypeManager.PMAP_OBJECTTYPE_ALIAS_NEW, true, false);

                ProcessMapClasses = vault.ClassOperations.GetObjectClassesAdmin(ProcessMap.ObjectType.ID);
                // Adds one empty property list per process-map class so the lists line up by
                // position with ProcessMapClasses; for example, three classes give three lists.
                for (var i = 1; i <= ProcessMapClasses.Count; i++) {
                    ProcessMapClassProps.Add(new List<AssociatedPropertyDef>());
                }

                // Both the "primary" and "v2" documents are read from this single configuration
                // value.
                MFNamedValues = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFConfigurationValue, "M-Files.Core.MetadataCard.Configuration.RuleSets");
                MetacardConfigPrimary = Newtonsoft.Json.JsonConvert.DeserializeObject(MFNamedValues["primary"].ToString());
                // A document that deserializes to null is replaced by a fresh one carrying version
                // 1.0.
                if (MetacardConfigPrimary == null) {
                    MetacardConfigPrimary = new JObject();
                    MetacardConfigPrimary["version"] = "1.0";
                }
                if (MetacardConfigPrimary["rules"] == null) {
                    MetacardConfigPrimary["rules"] = new JObject();
                }

                MetacardConfigV2 = Newtonsoft.Json.JsonConvert.DeserializeObject(MFNamedValues["v2"].ToString());
                if (MetacardConfigV2 == null) {
                    MetacardConfigV2 = new JObject();
                    MetacardConfigV2["Version"] = "1.1";
                }
                // An empty Rules array gives the JSONPath query below something to search.
                if (MetacardConfigV2.Rules == null) {
                    MetacardConfigV2.Rules = new JArray();
                }
                MetacardPropGroupsV2 = MetacardConfigV2["PropertyGroups"];
                if (MetacardPropGroupsV2 == null) {
                    MetacardPropGroupsV2 = new JArray();
                    // A new array is stored back into the document so later Add calls end up in
                    // the configuration.
                    MetacardConfigV2["PropertyGroups"] = MetacardPropGroupsV2;
                }
                IEnumerable<JToken> rensazoRules = MetacardConfigV2.SelectTokens("$.Rules[?(@.Name == 'RensaZo')]");
                RensazoMetacardV2 = NewtJson.FindFirstJToken(rensazoRules);
                if (RensazoMetacardV2 == null) {
                    RensazoMetacardV2 = MFMetacard.CreateMFMetacardSectionV2("RensaZo", "RensaZo", "", null);
                    RensazoMetacardV2.Behavior.Groups[0].IsHidden = true;
                    MFMetacard.AppendMFMetacardSectionV2(MetacardConfigV2, RensazoMetacardV2, false);
                    // The group name is added only if it is not already listed, so it is never
                    // duplicated.
                    if (NewtJson.CountJTokens(MetacardPropGroupsV2.SelectTokens("$[?(@ == 'RensaZo')]")) == 0) {
                        MetacardPropGroupsV2.Add("RensaZo");
                    }
                }
                // Primary rules are keyed by the v2 rule's GUID string, which links the two
                // formats.
                RensazoMetacardPrimary = MetacardConfigPrimary.rules[RensazoMetacardV2.Guid.ToString()];
                if (RensazoMetacardPrimary == null) {
                    // Priority is 1000 plus the current rule count; for example, with four
                    // existing rules it becomes 1004.
                    RensazoMetacardPrimary = MFMetacard.CreateMFMetacardSectionPrimary("RensaZo", "RensaZo", "", 1000 + NewtJson.CountJTokens(MetacardConfigPrimary.rules.Properties()), true, false, false, true, null);
                    MFMetacard.AppendMFMetacardSectionPrimary(MetacardConfigPrimary, RensazoMetacardPrimary, RensazoMetacardV2.Guid);
                }

                // The sections rule is searched only among the RensaZo rule's SubRules and is
                // limited to the process-map alias.
                IEnumerable<JToken> sectionRules = RensazoMetacardV2.SelectTokens("$.SubRules[?(@.Name == 'RensaZo.Sections')]");
                RensazoSecMetacardV2 = NewtJson.FindFirstJToken(sectionRules);
                if (RensazoSecMetacardV2 == null) {
                    RensazoSecMetacardV2 = MFMetacard.CreateMFMetacardSectionV2("RensaZo.Sections", "RensaZo.Sections", "", new string[] { ObjectTypeManager.PMAP_OBJECTTYPE_ALIAS_NEW });
                    RensazoSecMetacardV2.Behavior.Groups[0].IsHidden = true;
                    MFMetacard.AppendMFMetacardSectionV2(RensazoMetacardV2, RensazoSecMetacardV2, true);
                    if (NewtJson.CountJTokens(MetacardPropGroupsV2.SelectTokens("$[?(@ == 'RensaZo.Sections')]")) == 0) {
                        MetacardPropGroupsV2.Add("RensaZo.Sections");
                    }
                }
                RensazoSecMetacardPrimary = RensazoMetacardPrimary.rules[RensazoSecMetacardV2.Guid.ToString()];
                if (RensazoSecMetacardPrimary == null) {
                    // Uses the same priority scheme as above, but counts only the rules under the
                    // RensaZo primary section.
                    RensazoSecMetacardPrimary = MFMetacard.CreateMFMetacardSectionPrimary("RensaZo.Sections", "RensaZo.Sections", "", 1000 + NewtJson.CountJTokens(RensazoMetacardPrimary.rules.Properties()), true, false, false, true, new string[] { ObjectTypeManager.PMAP_OBJECTTYPE_ALIAS_NEW });
                    MFMetacard.AppendMFMetacardSectionPrimary(RensazoMetacardPrimary, RensazoSecMetacardPrimary, RensazoSecMetacardV2.Guid);
                }
            }
        }
    }
}
