/*
 * Adds prepared rule sections to the first primary and first V2 rule sets.
 */
using MFiles.VAF.Extensions;
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace RensaZo.Configuration
{
    internal partial class DefaultsProcessor
    {
        private partial class DefaultsMFMetaSections
        {
            public void SubmitSections(DefaultsData defdata)
            {
                // The behavior is serialized to JSON first, so the stored primary rule carries it.
                rulePri.behavior = JsonConvert.SerializeObject(rulePriBeha);
                // The key is the V2 rule's Guid, which pairs this entry with the sub-rule appended
                // below.
                defdata.MFRuleSetPrimary[0]["rules"].Add(ruleV2.Guid.Value.ToString(), rulePri);
                // SubRules is created when missing so the append below has a target.
                if (defdata.MFRuleSetV2[0].SubRules == null)
                    defdata.MFRuleSetV2[0].SubRules = new JArray();
                defdata.MFRuleSetV2[0].SubRules.Add(ruleV2);
            }
            public void RemoveSections(DefaultsData defdata)
            {
            }
        }
    }
}
