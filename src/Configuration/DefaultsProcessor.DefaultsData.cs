/*
 * Holds the working state for applying defaults: per-object data, class property lists, rule-set
 * lists, section index counters and title prefixes. Submit saves the primary and v2 metadata card
 * rule sets to the vault's named value storage. If the v2 section has no sub-rules, it first
 * removes that section and the RensaZo group entries. When classes changed, it then pushes rebuilt
 * property lists to a process-map class.
 */
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Util;
using System;
using System.Collections.Generic;

namespace RensaZo.Configuration
{
	internal partial class DefaultsProcessor
	{
		private partial class DefaultsData
		{
			public Dictionary<string, DefaultsObjectData> ObjectData = new Dictionary<string, DefaultsObjectData>();

			public DefaultsObjectMappings ObjectMappings = new DefaultsObjectMappings();

			/// <summary>
			/// Entry i-1 holds the rebuilt list for ProcessMapClasses[i], as paired in Submit.
			/// </summary>
			public List<List<AssociatedPropertyDef>> ProcessMapClassProps = new List<List<AssociatedPropertyDef>>();

			public List<List<AssociatedPropertyDef>> HierLevelClassProps = new List<List<AssociatedPropertyDef>>();

			public List<dynamic> MFRuleSetPrimary = new List<dynamic>();

			public List<dynamic> MFRuleSetV2 = new List<dynamic>();

			public List<int> IndexSection = new List<int>();

			public List<int> IndexSectionPrio = new List<int>();

			public List<int> IndexSectionProps = new List<int>();

			private int seclevel = -1;

			public string SectionLevelPrefix = "";

			public string SectionTitlePrefix = "";

			public string PropTitlePrefix = "";

			public string SectionLevelPrefixOld = "";

			public string SectionTitlePrefixOld = "";

			public string PropTitlePrefixOld = "";

			public void Submit(Vault vault)
			{
				// An empty v2 section is removed from both configs before saving, so no empty
				// section is written.
				if (RensazoSecMetacardV2.SubRules.Count == 0)
				{
					MFMetacard.RemoveMFMetacardSectionV2(MetacardConfigV2, RensazoMetacardV2, false);
					MFMetacard.RemoveMFMetacardSectionPrimary(MetacardConfigPrimary, RensazoMetacardV2.Guid);
					NewtJson.RemoveJTokens(MetacardPropGroupsV2.SelectTokens("$[?(@ == 'RensaZo.Sections')]"));
					NewtJson.RemoveJTokens(MetacardPropGroupsV2.SelectTokens("$[?(@ == 'RensaZo')]"));
				}
				MFNamedValues["primary"] = JsonConvert.SerializeObject(MetacardConfigPrimary, Formatting.Indented);
				MFNamedValues["v2"] = JsonConvert.SerializeObject(MetacardConfigV2, Formatting.Indented);
				// Both serialized rule sets go into the vault in one SetNamedValues call, under
				// the keys "primary" and "v2".
				vault.NamedValueStorageOperations.SetNamedValues(MFNamedValueType.MFConfigurationValue, "M-Files.Core.MetadataCard.Configuration.RuleSets", MFNamedValues);
				if (ClassesChanged)
				{
					// The loop runs for i = 1 only, pairing ProcessMapClasses[1] with
					// ProcessMapClassProps[0].
					for (int i = 1; i <= 1; i++)
					{
						ReleaseClassProperties(ProcessMapClasses[i], ProcessMapClassProps[i - 1]);
						vault.ClassOperations.UpdateObjectClassAdmin(ProcessMapClasses[i]);
					}
				}
			}

			/// <summary>
			/// Moves pda's association from src to tgt if src has one. Otherwise it adds a new one
			/// only when associate is set and the ID is above MAX_MFSYSTEMPROPERTY_IDX. Returns
			/// true whenever src had none, even if nothing was added.
			/// </summary>
			private static bool MoveClassProperty(ObjectClassAdmin src, List<AssociatedPropertyDef> tgt, PropertyDefAdmin pda, bool associate, bool required)
			{
				AssociatedPropertyDef associatedPropertyDef = null;
				for (int i = 1; i <= src.AssociatedPropertyDefs.Count; i++)
				{
					AssociatedPropertyDef candidate = src.AssociatedPropertyDefs[i];
					if (candidate.PropertyDef == pda.PropertyDef.ID)
					{
						associatedPropertyDef = candidate;
						src.AssociatedPropertyDefs.Remove(i);
						// Breaking right after Remove(i) keeps the 1-based index from going past
						// the shortened collection.
						break;
					}
				}
				if (associatedPropertyDef == null)
				{
					if (associate && pda.PropertyDef.ID > MFPropertyOps.MAX_MFSYSTEMPROPERTY_IDX)
					{
						AssociatedPropertyDef added = new AssociatedPropertyDefClass();
						added.PropertyDef = pda.PropertyDef.ID;
						added.Required = required;
						tgt.Add(added);
					}
				}
				else
				{
					tgt.Add(associatedPropertyDef);
				}
				return associatedPropertyDef == null;
			}
		}
	}
}
