/*
 * Builds metadata card rule objects as JSON in two shapes and attaches them to, or detaches them
 * from, a parent object. The primary shape uses lowercase keys and stores filter and behavior as
 * ready-made JSON text. It keys children by a GUID string inside a "rules" object. The V2 shape
 * uses Pascal-case keys, nested JObject and JArray values and a new GUID for each rule, and keeps
 * children in Rules or SubRules arrays. Callers create a section, pass it to the matching Append
 * method, and later give Remove the same key or child.
 */
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace RensaZo.Util
{
    class MFMetacard
    {
        public static dynamic CreateMFMetacardSectionPrimary(string ruleName, string groupName, string groupTitle, int prio, bool collapsible, bool collapsed, bool header, bool hidden, string[] objtype)
        {


            dynamic mMFMetacardSection = new JObject();
            mMFMetacardSection.name = ruleName;

            if (objtype != null)
            {
                string typelist = "";
                // Quotes each type and puts commas only between entries, so {"a","b"} yields
                // "a","b" with no trailing comma.
                for (int i = 0; i < objtype.Length; i++)
                {
                    if (i < objtype.Length - 1)
                        typelist = typelist + @"""" + objtype[i] + @""",";
                    else
                        typelist = typelist + @"""" + objtype[i] + @"""";
                }
                // The filter is assigned as a string, so it serializes as a JSON string value
                // rather than as a nested object.
                mMFMetacardSection.filter = @"{""ObjectTypeOperator"": """",""ClassOperator"": """",""ObjectType"": [" + typelist + @"]}";
            }
            else
                mMFMetacardSection.filter = @"{""ObjectTypeOperator"": """",""ClassOperator"": """"}";


            // An empty groupName gives an empty Groups object, and a null groupName throws here.
            // JsonConvert.ToString quotes and escapes the name and title before they are spliced
            // in.
            string cGroup = (groupName.Length > 0) ?
                                        "{" + JsonConvert.ToString(groupName) + ": " +
                                        @"{""Title"": " + JsonConvert.ToString(groupTitle) + @",""IsCollapsible"": " + (collapsible ? @"true" : @"false") +
                                        @",""IsCollapsedByDefault"": " + (collapsed ? @"true" : @"false") +
                                        @",""HasHeader"": " + (header ? @"true" : @"false") +
                                        @",""IsHidden"": " + (hidden ? @"true" : @"false") + @"}}"
                                        : "{}";

            string cProps = "{}";

            mMFMetacardSection.behavior = @"{""Groups"": " + cGroup + @",""Properties"": " + cProps + @"}";

            // Starts empty so that children can be keyed into it by
            // AppendMFMetacardSectionPrimary.
            mMFMetacardSection.rules = new JObject();
            mMFMetacardSection.priority = prio;
            
            return mMFMetacardSection;
        }
        public static void AppendMFMetacardSectionPrimary(dynamic parent, dynamic child, dynamic guid)
        {
            // A missing property on a dynamic JObject reads as null, so this creates the container
            // on first use.
            if (parent.rules == null)
                parent.rules = new JObject();
            // Reusing a GUID replaces the child already stored under that key.
            parent.rules[guid.ToString()] = child;
        }
        public static void RemoveMFMetacardSectionPrimary(dynamic parent, dynamic guid)
        {
            parent.rules.Remove(guid.ToString());
        }


        public static dynamic CreateMFMetacardSectionV2(string ruleName, string groupName, string groupTitle, string[] objtype)
        {

            dynamic mMFMetacardSection = new JObject();
            mMFMetacardSection.Name = ruleName;
            // Each call draws a new GUID, so no two created sections share one.
            mMFMetacardSection.Guid = System.Guid.NewGuid();
            mMFMetacardSection.Filter = new JObject();
            mMFMetacardSection.Filter.ObjectType = new JArray();
            if (objtype != null)
            {
                for (int i = 0; i < objtype.Length; i++)
                {
                    mMFMetacardSection.Filter.ObjectType.Add(objtype[i]);
                }
            }

            mMFMetacardSection.Behavior = new JObject();

            mMFMetacardSection.Behavior.Properties = new JArray();

            // Group settings other than name and title are fixed: collapsible, expanded by
            // default, with a header.
            if (groupName.Length > 0)
            {
                dynamic cGroup = new JObject();
                cGroup.GroupName = groupName;
                cGroup.Title = groupTitle;
                cGroup.IsCollapsible = true;
                cGroup.IsCollapsedByDefault = false;
                cGroup.HasHeader = true;
                // Groups is added only when a group name is given, so sections without a group
                // have no Groups key.
                if (mMFMetacardSection.Behavior.Groups == null)
                    mMFMetacardSection.Behavior.Groups = new JArray();
                mMFMetacardSection.Behavior.Groups.Add(cGroup);
            }

            mMFMetacardSection.SubRules = new JArray();

            return mMFMetacardSection;
        }
        /// <summary>
        /// subrule selects the target array, and that array is created on first use.
        /// </summary>
        public static void AppendMFMetacardSectionV2(dynamic parent, dynamic child, bool subrule)
        {
            if (subrule == false)
            {
                if (parent.Rules == null)
                    parent.Rules = new JArray();
                parent.Rules.Add(child);
            }
            else
            {
                if (parent.SubRules == null)
                    parent.SubRules = new JArray();
                parent.SubRules.Add(child);
            }
        }
        /// <summary>
        /// Must use the same subrule flag that Append used, or the search runs on the other array.
        /// </summary>
        public static void RemoveMFMetacardSectionV2(dynamic parent, dynamic child, bool subrule)
        {
            if (subrule == false)
            {
                parent.Rules.Remove(child);
            }
            else
            {
                parent.SubRules.Remove(child);
            }
        }
    }


}
