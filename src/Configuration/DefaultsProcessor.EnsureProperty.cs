/*
 * Records a property in two JSON rule sets, the keyed Properties of rulePriBeha and the Properties
 * array of ruleV2's Behavior, moving any entry from the old section prefix to the new one, then
 * adds the raw name to props.
 */
using MFiles.VAF.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Util;
using System;
using System.Collections.Generic;

namespace RensaZo.Configuration
{
    internal partial class DefaultsProcessor
    {
        private partial class DefaultsMFMetaSections
        {
            public void EnsureProperty(string secname,string secnameOld,string name, string tooltip)
            {
                string property = name;
                string propertyOld = name;
                // Any substring match counts: for example, name "Sec.A.B" with secname "Sec" and
                // secnameOld "Old" gives "Sec.B" and "Old.B"; otherwise both stay equal to name.
                if (name.IndexOf(secname)>=0)
                {
                    var names = name.Split('.');
                    property = secname + "." + names[names.Length-1];
                    propertyOld = secnameOld + "." + names[names.Length - 1];
                }
                var properties = rulePriBeha.Properties;



                var rule = properties[propertyOld];


                if (rule == null)
                {
                    rule = new JObject();
                    properties[propertyOld] = rule;
                }

                // Uses the instance's secname field, not the parameter.
                rule["Group"] = this.secname;

                if (tooltip != null)
                rule["Tooltip"] = tooltip;

                // The same rule object moves to the new key.
                if (propertyOld != property)//change to new - remove OLD
                {
                    properties.Remove(propertyOld);
                    properties[property] = rule;
                }

                var behavior = ruleV2?.Behavior;
                // The old name is quoted as an escaped single-quoted literal so the filter parses.
                var propertyRule = NewtJson.FindFirstJToken(behavior.SelectTokens("$.Properties[?(@.Property == " + JsonConvert.ToString(propertyOld, '\'') + ")]"));
                if (propertyRule == null) { 
                    propertyRule = new JObject();
                    behavior.Properties.Add(propertyRule);

                }
                propertyRule["Property"] = property;
                // Indexing [0] requires at least one Behavior group.
                propertyRule["Group"] = behavior.Groups[0].GroupName;
                if (tooltip != null)
               propertyRule["Tooltip"] = tooltip;

                props.Add(name);
            }
        }
    }
}
