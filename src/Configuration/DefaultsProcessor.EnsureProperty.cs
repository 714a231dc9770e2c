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
                string propert = name;
                string propertOld = name;
                if (name.IndexOf(secname)>=0)
                {
                    var names = name.Split('.');
                    propert = secname + "." + names[names.Length-1];
                    propertOld = secnameOld + "." + names[names.Length - 1];
                }
                var section = rulePriBeha.Properties;



                var rule = section[propertOld];


                if (rule == null)
                {
                    rule = new JObject();
                    section[propertOld] = rule;
                }

                rule["Group"] = this.secname;

                if (tooltip != null)
                rule["Tooltip"] = tooltip;

                if (propertOld != propert)//change to new - remove OLD
                {
                    section.Remove(propertOld);
                    section[propert] = rule;
                }

                var behavior = ruleV2?.Behavior;
                var rulen = NewtJson.FindFirstJToken(behavior.SelectTokens("$.Properties[?(@.Property == '" + propertOld + "')]"));
                if (rulen == null) { 
                    rulen = new JObject();
                    behavior.Properties.Add(rulen);

                }
                rulen["Property"] = propert;
                rulen["Group"] = behavior.Groups[0].GroupName;
                if (tooltip != null)
               rulen["Tooltip"] = tooltip;

                props.Add(name);
            }
        }
    }
}
