/*
 * Declares the data holders that DefaultsProcessor uses to set up object types, value lists and
 * property definitions. DefaultsObjectMappings is a fixed table keyed by object name, giving for
 * each of 18 names the shape identifiers in four diagram kinds. DefaultsPropDefs is a table of
 * property definitions, where the same 18 names reappear as multi-select lookups beside a built-in
 * title entry and a few text and value-list properties. Both tables are filled entirely in their
 * constructors, so adding an object name means adding it to both tables by hand.
 */
using System;
using System.Collections.Generic;
using MFilesAPI;
using Json = Newtonsoft.Json;
using Linq = Newtonsoft.Json.Linq;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Array based json definition file to create objecttypes, valuelists.
    /// 
    /// client operations need to be aktivated after the objektyptes are configured
    /// </summary>
    partial class DefaultsProcessor
    {
        #region DefaultsData
        private partial class DefaultsData
        {
        }

        /// <summary>
        /// Per-object working record. The constructor fills only DefObj, so the three ObjTypeAdmin
        /// fields start as null and Enabled starts as false; code reading them must allow for that.
        /// </summary>
        private class DefaultsObjectData
        {
            public DefaultObject DefObj;
            public ObjTypeAdmin OTADefault;
            public ObjTypeAdmin OTAPredefined;
            public ObjTypeAdmin OTAPredefinedOld;

            public bool Enabled;

            public DefaultsObjectData(DefaultObject defobj)
            {
                DefObj = defobj;
            }
        }

        /// <summary>
        /// Shape identifiers for one object name, one array per diagram kind. The arrays are kept
        /// as passed, not copied. An empty array means the object has no shape in that diagram
        /// kind.
        /// </summary>
        private class DefaultsObjectMapping
        {
            public string[] BPMNCollaboration, FlowChart, EPCDiagram, Portfolio;
            public DefaultsObjectMapping(String[] bpmncollaboration, String[] flowchart, String[] epcdiagram, String[] portfolio)
            {
                BPMNCollaboration = bpmncollaboration;
                FlowChart = flowchart;
                EPCDiagram = epcdiagram;
                Portfolio = portfolio;
            }
        }

        /// <summary>
        /// Keys are case-sensitive because the base Dictionary uses the default string comparer.
        /// Entries are set through the indexer, so a repeated key silently replaces the earlier
        /// mapping instead of throwing. Every key here also appears as a multi-select lookup key in
        /// DefaultsPropDefs.
        /// </summary>
        private class DefaultsObjectMappings : Dictionary<string, DefaultsObjectMapping>
        {
            public DefaultsObjectMappings()
            {
                this["Chance"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnannotation", "bpmndataobject" },
                        new string[] { "flowannotation" },
                        new string[] { "control" },
                        new string[] { "control" });
                this["Competency"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnannotation", "bpmndataobject" },
                        new string[] { "flowpreparation" },
                        new string[] { "information" },
                        new string[] { });
                // Department is one of the few names with three BPMN shapes: annotation, data
                // object and a new lane. It uses "unit" in both of the last two diagram kinds.
                this["Department"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnannotation", "bpmndataobject", "bpmnnewlane" },
                        new string[] { "flowhlane", "flowvlane" },
                        new string[] { "unit" },
                        new string[] { "unit" });
                this["Equipment"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnannotation", "bpmndataobject" },
                        new string[] { "flowpreparation" },
                        new string[] { },
                        new string[] { });
                this["Goal"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnannotation", "bpmndataobject" },
                        new string[] { "flowmanualinput", "flowannotation" },
                        new string[] { "control" },
                        new string[] { "control" });
                this["Information"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnannotation", "bpmndataobject" },
                        new string[] { "flowdata", "flowmanualinput", "flowannotation" },
                        new string[] { "information" },
                        new string[] { });
                // Material has shapes only in the flowchart array; the other three arrays are
                // empty.
                this["Material"] =
                    new DefaultsObjectMapping(
                        new string[] { },
                        new string[] { "flowpreparation", "flowmanualinput" },
                        new string[] { },
                        new string[] { });
                this["MetricOrKPI"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnannotation", "bpmndataobject" },
                        new string[] { "flowdata", "flowdocument", "flowannotation" },
                        new string[] { "information", "control" },
                        new string[] { "control", "trafficlight" });
                this["Organization"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnnewlane" },
                        new string[] { "flowhlane", "flowvlane" },
                        new string[] { "unit" },
                        new string[] { "unit" });
                // Person is the reverse case: no BPMN or flowchart shapes, only "person" in the
                // last two kinds.
                this["Person"] =
                    new DefaultsObjectMapping(
                        new string[] { },
                        new string[] { },
                        new string[] { "person" },
                        new string[] { "person" });
                // ProcessOrFunction has the most shapes of any entry, with four each in the
                // flowchart and last arrays.
                this["ProcessOrFunction"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmntask", "bpmnsubprocess" },
                        new string[] { "flowprocess", "flowsubprocess", "flowonpage", "flowoffpage" },
                        new string[] { "function", "interface" },
                        new string[] { "functionstart", "functioncontinued", "functionup", "functiondown" });
                this["Risk"] =
                    new DefaultsObjectMapping(
                        new string[] { },
                        new string[] { "flowannotation" },
                        new string[] { "risk" },
                        new string[] { "risk" });
                this["RoleOrTeam"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnnewlane" },
                        new string[] { "flowhlane", "flowvlane" },
                        new string[] { "role" },
                        new string[] { "role" });
                this["Site"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnnewlane" },
                        new string[] { "flowhlane", "flowvlane" },
                        new string[] { "site" },
                        new string[] { "site" });
                this["Stakeholder"] =
                    new DefaultsObjectMapping(
                        new string[] { },
                        new string[] { "flowannotation" },
                        new string[] { "role", "person" },
                        new string[] { "role", "person" });
                this["Standard"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmnannotation" },
                        new string[] { "flowpreparation", "flowdata", "flowmanualinput", "flowannotation" },
                        new string[] { "information", "control" },
                        new string[] { "control" });
                this["System"] =
                    new DefaultsObjectMapping(
                        new string[] { "bpmndataobject", "bpmndatastore" },
                        new string[] { "flowdata", "flowstoreddata", "flowinternal" },
                        new string[] { "itsystem" },
                        new string[] { });
                this["Training"] =
                    new DefaultsObjectMapping(
                        new string[] { },
                        new string[] { "flowpreparation" },
                        new string[] { "information" },
                        new string[] { });
            }
        }

        /// <summary>
        /// Property definitions keyed by name. Only the constructor fills the table. The vault and
        /// alias2guid arguments are not read in the code shown here.
        /// </summary>
        private class DefaultsPropDefs : Dictionary<string, DefaultsPropDef>
        {
            public DefaultsPropDefs(Vault vault, object alias2guid)
            {
                // NameOrTitle wraps the built-in property by its numeric id with DoCreate false,
                // so it refers to an existing property rather than creating one.
                DefaultsPropDef pddefaultpredefined = new DefaultsPropDef((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefNameOrTitle, false);
                this["NameOrTitle"] = pddefaultpredefined;
                // The same instance is stored under "NameOrTitle" and "0". A change made through
                // one key is therefore seen through the other.
                this["0"] = pddefaultpredefined;
                // Custom multi-line text property with no value-list entries (VLEntries stays
                // null) and HasTarget false.
                this["Description"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiLineText, "Description", "Description", false, true);
                // Lookup properties built with the six-argument constructor carry their value-list
                // entries in VLEntries. For example, Scope gets four entries, in the order listed.
                // HasTarget is false for these.
                this["Scope"] = new DefaultsPropDef(MFDataType.MFDatatypeLookup, "Scope", "Scope", new string[] { "Organization wide", "National", "Worldwide", "Site wide" }, false, true);
                // Identifier and display name differ here ("ProcessType" vs "Process Type"). Code
                // that looks up by Identifier must not use the display name.
                this["ProcessType"] = new DefaultsPropDef(MFDataType.MFDatatypeLookup, "ProcessType", "Process Type", new string[] { "Leadship Process", "Core Process", "Support Process" }, false, true);
                this["Standards"] = new DefaultsPropDef(MFDataType.MFDatatypeLookup, "Standards", "Standards", new string[] { "National Standard", "International Standard", "National Law(DE)", "National Law(CH)", "International Law(EU)", "Company Policy", "Customer Policy" }, false, true);
                // From here on, every entry is a multi-select lookup with HasTarget true and no
                // VLEntries. The keys match the DefaultsObjectMappings names one for one.
                this["Chance"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Chance", "Chance", true, true);
                this["Competency"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Competency", "Competency", true, true);
                this["Department"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Department", "Department", true, true);
                this["Equipment"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Equipment", "Equipment", true, true);
                this["Goal"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Goal", "Goal", true, true);
                this["Information"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Information", "Information", true, true);
                this["Material"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Material", "Material", true, true);
                this["MetricOrKPI"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "MetricOrKPI", "MetricOrKPI", true, true);
                this["Organization"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Organization", "Organization", true, true);
                this["Person"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Person", "Person", true, true);
                this["ProcessOrFunction"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "ProcessOrFunction", "ProcessOrFunction", true, true);
                this["Risk"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Risk", "Risk", true, true);
                // Another case where the display name ("Role Or Team") differs from the
                // identifier.
                this["RoleOrTeam"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "RoleOrTeam", "Role Or Team", true, true);
                this["Site"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Site", "Site", true, true);
                this["Stakeholder"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Stakeholder", "Stakeholder", true, true);
                this["Standard"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Standard", "Standard", true, true);
                this["System"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "System", "System", true, true);
                this["Training"] = new DefaultsPropDef(MFDataType.MFDatatypeMultiSelectLookup, "Training", "Training", true, true);
            }
        }

        /// <summary>
        /// One property definition in one of two forms. The Predefined form sets only Type,
        /// PredefinedID and DoCreate. The Custom forms set everything except PredefinedID, which
        /// stays 0. Check Type before reading the form-specific fields.
        /// </summary>
        private class DefaultsPropDef
        {
            /// <summary>
            /// Values start at 1, so an unset PropType (0) matches neither name. Each constructor
            /// below sets Type explicitly.
            /// </summary>
            public enum PropType : ushort { Predefined = 1, Custom = 2 }
            public PropType Type;
            public MFDataType DataType;

            public string Identifier;
            public string DisplayName;

            /// <summary>
            /// Null unless the six-argument constructor was used.
            /// </summary>
            public string[] VLEntries;

            public bool HasTarget;
            public bool DoCreate;

            public int PredefinedID;

            /// <summary>
            /// Predefined form. DataType keeps its enum default, and Identifier, DisplayName and
            /// VLEntries stay null.
            /// </summary>
            public DefaultsPropDef(int id, bool docreate)
            {
                Type = PropType.Predefined;
                PredefinedID = id;
                DoCreate = docreate;
            }

            /// <summary>
            /// Custom form without value-list entries. It matches the next constructor except that
            /// VLEntries is left null.
            /// </summary>
            public DefaultsPropDef(MFDataType datatype, string id, string dname, bool target, bool docreate)
            {
                Type = PropType.Custom;
                DataType = datatype;
                Identifier = id;
                DisplayName = dname;
                HasTarget = target;
                DoCreate = docreate;
            }

            /// <summary>
            /// Custom form that also stores the given value-list entries array as is.
            /// </summary>
            public DefaultsPropDef(MFDataType datatype, string id, string dname, string[] vlentries, bool target, bool docreate)
            {
                Type = PropType.Custom;
                DataType = datatype;
                Identifier = id;
                DisplayName = dname;
                VLEntries = vlentries;
                HasTarget = target;
                DoCreate = docreate;
            }
        }

        private partial class DefaultsMFMetaSections
        {
            /// <summary>
            /// These fields are dynamic, so member access on them is resolved only at run time. A
            /// wrong member name fails when that line runs, not at compile time.
            /// </summary>
            public dynamic rulePri, rulePriBeha, ruleV2;
            public string secname, sectitle;
            /// <summary>
            /// Each "Old" field pairs with the field of the same name without the suffix, keeping a
            /// second name and title alongside the current ones.
            /// </summary>
            public string secnameOld, sectitleOld;
        }
        #endregion DefaultsData
    }
}
