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
            /// <summary>
            /// This function removes a specific Property element from the defaults set
            /// </summary>
            public void RemoveProperty(string name)
            {
                var bMFbehave = rulePriBeha; // Pull the behaviours set out
                dynamic behave = ruleV2 == null ? null : ruleV2.Behavior;
                if (bMFbehave != null)
                {
                    bMFbehave["Properties"].Remove(name);
                }
                if (behave != null)
                {
                    NewtJson.RemoveJTokens(behave.SelectTokens("$.Properties[?(@.Property == '" + name + "')]"));
                }
            }
            public void RemoveUnusedProperties()
            {
                var bMFbehave = rulePriBeha; // Pull the behaviours set out
                dynamic behave = ruleV2 == null ? null : ruleV2.Behavior;
                IEnumerable<JToken> propnames = behave.SelectTokens("$.Properties[*].Property");
                List<JToken> p = new List<JToken>();
                foreach (JToken t in propnames) { p.Add(t); };
                foreach (JToken desctok in p)
                {
                    string propname = desctok.ToString();
                    if (!props.Contains(propname))
                    {
                        desctok.Parent.Parent.Remove();
                        if (bMFbehave["Properties"][propname] != null) { bMFbehave["Properties"].Remove(propname); }
                    }
                }
            }
        }

    }



}
