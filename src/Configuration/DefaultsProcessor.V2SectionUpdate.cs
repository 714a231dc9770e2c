/*
 * Renames a metacard rule and its first behavior group, then swaps the old group name for the new
 * one in the shared V2 property group list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RensaZo.Configuration
{
    partial class DefaultsProcessor
    {
        private partial class DefaultsMFMetaSections
        {
            private static void UpdateMFMetacardSectionV2(DefaultsProcessor.DefaultsData defdata, dynamic rule, string groupName, string ruleName, string groupNameOld)
            {
                rule.Name = ruleName;
                // Only the group at index 0 is renamed, so the rule needs at least one behavior
                // group.
                rule.Behavior.Groups[0].GroupName = groupName;
                ((dynamic)defdata.PropertyGroupsV2).Remove(groupNameOld);
                ((dynamic)defdata.PropertyGroupsV2).Add(groupName);
            }
        }
    }
}
