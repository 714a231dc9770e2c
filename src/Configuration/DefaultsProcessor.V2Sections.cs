/*
 * Builds a JSON metadata-card rule whose behavior holds one collapsible, initially expanded
 * section with a header, and records the section's group name in the defaults data.
 */
using MFiles.VAF.Configuration;
using MFilesAPI;
using System;

using Newtonsoft.Json.Linq;


namespace RensaZo.Configuration
{
	internal partial class DefaultsProcessor
	{
		private partial class DefaultsMFMetaSections
		{
			/// <summary>
			/// Create Metadata Card Section JSON
			/// </summary>
			/// <param name="vault"></param>
			/// <param name="defdata"></param>
			/// <param name="groupName"></param>
			/// <param name="groupTitle"></param>
			/// <param name="ruleName"></param>
			private static object CreateMFMetacardSectionV2(MFilesAPI.Vault vault, DefaultsProcessor.DefaultsData defdata, string groupName, string groupTitle, string ruleName)
			{
				// Through dynamic, each member assignment below adds a same-named key to the JSON
				// object.
				dynamic section = new JObject();
				section.GroupName = groupName;
				section.Title = groupTitle;
				section.IsCollapsible = true;
				section.IsCollapsedByDefault = false;
				section.HasHeader = true;
				dynamic rule = new JObject();
				rule.Name = ruleName;
				// A new Guid is made on every call, so two rules built with the same name still
				// differ.
				rule.Guid = Guid.NewGuid();
				rule.Filter = new JObject();
				rule.Filter.ObjectType = new JArray();
				rule.Behavior = new JObject();
				rule.Behavior.Properties = new JArray();
				rule.Behavior.Groups = new JArray();
				// The section becomes the rule's only group.
				rule.Behavior.Groups.Add(section);
				rule.SubRules = new JArray();
				defdata.PropertyGroupsV2.Add(groupName);
				return rule;
			}
		}
	}
}
