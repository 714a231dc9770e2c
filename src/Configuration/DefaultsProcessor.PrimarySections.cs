/*
 * Builds and renames the primary metadata-card rule for a section. The create method returns a
 * rule whose filter and behavior are JSON strings, with one collapsible, expanded, headed group
 * and no properties, ranked by the current section level. The update method renames the rule and
 * moves its group to a new key.
 */
using System.Collections.Generic;
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RensaZo.Configuration
{
    internal partial class DefaultsProcessor
    {
        private partial class DefaultsMFMetaSections
        {
            private static object CreateMFMetacardSectionPrimary(Vault vault, DefaultsData defdata, object guid,
                string groupName, string groupTitle, string ruleName)
            {
                dynamic rulePrimary = new JObject();
                rulePrimary.name = ruleName;
                rulePrimary.filter = "{\"ObjectTypeOperator\": \"\",\"ClassOperator\": \"\"}";

                // JsonConvert.ToString quotes and escapes each value, so a name such as a"b
                // becomes "a\"b" and keeps the JSON valid.
                string groups = "{" + JsonConvert.ToString(groupName) + ": {\"Title\": " + JsonConvert.ToString(groupTitle) +
                                 ",\"IsCollapsible\": true,\"IsCollapsedByDefault\": false,\"HasHeader\": true}}";
                string props = "{}";

                rulePrimary.behavior = "{\"Groups\": " + groups + ",\"Properties\": " + props + "}";
                rulePrimary.rules = new JObject();
                // If the current level's index priority is 5, the priority becomes 1005.
                rulePrimary.priority = 1000 + defdata.IndexSectionPrio[defdata.SectionLevel];
                // Only creates the level's rules container; the new rule is not added to it here.
                if (defdata.MFRuleSetPrimary[defdata.SectionLevel].rules == null)
                {
                    defdata.MFRuleSetPrimary[defdata.SectionLevel].rules = new JObject();
                }

                return rulePrimary;
            }

            private static void UpdateMFMetacardSectionPrimary(dynamic rulePrimary, dynamic rulePrimaryBeha,
                string groupName, string ruleName, string groupNameOld)
            {
                rulePrimary.name = ruleName;

                // The group is read before removal so its settings move intact to the new key. Add
                // throws if groupName already exists.
                dynamic MFMetacardPropGroup = rulePrimaryBeha.Groups[groupNameOld];
                rulePrimaryBeha.Groups.Remove(groupNameOld);
                rulePrimaryBeha.Groups.Add(groupName, MFMetacardPropGroup);
            }

        }
    }
}
