/*
 * Resolves an old section name against V2 data, detaching the matching property-group entries and
 * sub-rule, then pulls the paired primary rule out by Guid and parses its behavior.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Util;

namespace RensaZo.Configuration
{
    partial class DefaultsProcessor
    {
        private partial class DefaultsMFMetaSections
        {
            public List<string> props = new List<string>();

            public DefaultsMFMetaSections(DefaultsData defdata, dynamic primary, dynamic v2, String prefix, String title, String prefixOld, String titleOld)
            {
                secname = prefix + '.' + title;
                sectitle = title;
                secnameOld = prefixOld + '.' + titleOld;
                sectitleOld = titleOld;

                // JsonConvert.ToString with a single-quote delimiter escapes the name so it forms
                // a valid string literal inside the JSONPath filter.
                dynamic primaryOld = defdata.PropertyGroupsV2.SelectTokens("$[?(@ == " + JsonConvert.ToString(secnameOld, '\'') + ")]");
                RensaZo.Util.NewtJson.RemoveJTokens(primaryOld);

                IEnumerable<JToken> jsonResult = v2.SelectTokens("$.SubRules[?(@.Name == " + JsonConvert.ToString(secnameOld, '\'') + ")]");
                this.ruleV2 = RensaZo.Util.NewtJson.FindFirstJToken(jsonResult);
                RensaZo.Util.NewtJson.RemoveJTokens(jsonResult);

                if (ruleV2 != null)
                {
                    // primary.rules is keyed by the rule's Guid string; the entry is read before
                    // removal, and rulePriBeha is set to null when no primary entry exists.
                    rulePri = primary.rules[ruleV2.Guid.ToString()];

                    primary.rules.Remove(ruleV2.Guid.ToString());

                    this.rulePriBeha = rulePri != null ? JsonConvert.DeserializeObject<object>((string)rulePri.behavior) : null;
                }
            }


        }
    }
}
