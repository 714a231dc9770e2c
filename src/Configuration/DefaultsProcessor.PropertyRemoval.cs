/*
 * Removes property entries from two default rule sets: a primary behaviour whose "Properties" is
 * keyed by property name, and a v2 behaviour whose "Properties" is an array of objects that each
 * carry a "Property" field.
 */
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
            /// <summary>
            /// This function removes a specific Property element from the defaults set
            /// </summary>
            public void RemoveProperty(string name)
            {
                var primaryBehavior = rulePriBeha; // Pull the behaviours set out
                dynamic v2Behavior = ruleV2 == null ? null : ruleV2.Behavior;
                if (primaryBehavior != null)
                {
                    primaryBehavior["Properties"].Remove(name);
                }
                if (v2Behavior != null)
                {
                    // The name is written as a single-quoted JSON string literal, so quotes inside
                    // it cannot break the filter; every array element whose Property matches is
                    // removed.
                    NewtJson.RemoveJTokens(v2Behavior.SelectTokens("$.Properties[?(@.Property == " + JsonConvert.ToString(name, '\'') + ")]"));
                }
            }
            public void RemoveUnusedProperties()
            {
                var primaryBehavior = rulePriBeha; // Pull the behaviours set out
                dynamic v2Behavior = ruleV2 == null ? null : ruleV2.Behavior;
                IEnumerable<JToken> propnames = v2Behavior.SelectTokens("$.Properties[*].Property");
                List<JToken> propertyTokens = new List<JToken>();
                // The matches are copied into a list first, because SelectTokens is lazy and
                // removing tokens while it is being enumerated would disturb the walk.
                foreach (JToken t in propnames) { propertyTokens.Add(t); };
                foreach (JToken desctok in propertyTokens)
                {
                    string propname = desctok.ToString();
                    if (!props.Contains(propname))
                    {
                        // The grandparent of the name token is the whole array element, so the
                        // entire entry is dropped.
                        desctok.Parent.Parent.Remove();
                        if (primaryBehavior["Properties"][propname] != null) { primaryBehavior["Properties"].Remove(propname); }
                    }
                }
            }
        }

    }



}
