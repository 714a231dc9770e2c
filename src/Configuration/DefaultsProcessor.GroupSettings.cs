/*
 * Copies one section's title, priority, tooltip and collapsed state onto whichever rule objects
 * exist; each target is null-checked separately, so any mix of them may be updated.
 */
using MFilesAPI;
using MFiles.VAF;
using MFiles.VAF.Configuration;

using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

namespace RensaZo.Configuration
{
    partial class DefaultsProcessor
    {
        partial class DefaultsMFMetaSections
        {
            /// <summary>
            /// Only rulePri receives prio; title, tooltip and collapse state go to the other two
            /// targets.
            /// </summary>
            public void ApplyGroupSettings(string title, int prio, MetadataPropertySection psection)
            {
                if (rulePri != null) {
                    rulePri.priority = prio;
                }
                // The update is skipped if no group is keyed by secname.
                if (rulePriBeha != null && rulePriBeha["Groups"][secname] != null)
                {
                    rulePriBeha["Groups"][secname]["Title"] = title;
                    rulePriBeha["Groups"][secname].Tooltip = psection.Tooltip;
                    rulePriBeha["Groups"][secname].IsCollapsedByDefault = psection.IsCollapsed;
                }
                // Only the first group is changed; an empty list is left alone.
                if (ruleV2 != null && ruleV2.Behavior.Groups.Count > 0)
                {
                    ruleV2.Behavior.Groups[0].Title = title;
                    ruleV2.Behavior.Groups[0].Tooltip = psection.Tooltip;
                    ruleV2.Behavior.Groups[0].IsCollapsedByDefault = psection.IsCollapsed;
                }
            }
        }
    }
}
