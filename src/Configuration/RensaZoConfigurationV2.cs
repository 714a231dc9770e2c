/*
 * Defines the root configuration contract and the per-diagram-method settings inside it.
 * RensaZoConfigurationV2 aggregates one MethodConfiguration subclass per diagram method, plus user
 * interface settings, custom tags, process defaults and metadata, object data collections and
 * logging. DataMember Order values fix the serialized order of these sections. Each method
 * configuration carries symbol and edge mappings, and the workflow method adds state colors and
 * scheduled data collections. DataCollection is the shared base for workflow and object
 * collections; its DataCollectionSchedule fields are shown or hidden in the editor depending on
 * the chosen period. Symbol, ObjectType and ClassType override Equals so mappings compare by
 * value.
 */
using MFiles.VAF;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.JsonAdaptor;
using MFiles.VAF.Extensions;
using MFilesAPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MFiles.VAF.Configuration.Logging;
using MFiles.VAF.Configuration.Domain.Dashboards;
using System.ComponentModel;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Root of the stored configuration. DataMember Order puts the diagram methods first (1 to 5),
    /// then user interface and custom tags (10, 11), process defaults and metadata (20, 21), object
    /// data collections (30) and logging (40). Every section except Logging is created with the
    /// instance, so a new configuration has empty sections rather than nulls. Implementing
    /// IConfigurationWithLoggingConfiguration lets the VAF logging setup read the NLog settings
    /// through GetLoggingConfiguration.
    /// </summary>
    [DataContract]
    public class RensaZoConfigurationV2 : IConfigurationWithLoggingConfiguration
    {
        // BPMN collaboration diagram settings.
        [DataMember(Order = 1)]
        public BPMNCollaborationMethodConfiguration BPMNCollaboration = new BPMNCollaborationMethodConfiguration();

        // Flow chart diagram settings.
        [DataMember(Order = 2)]
        public FlowChartMethodConfiguration FLOWChart = new FlowChartMethodConfiguration();

        // EPC diagram settings.
        [DataMember(Order = 3)]
        public EPCDiagramMethodConfiguration EPCDiagram = new EPCDiagramMethodConfiguration();

        // Portfolio diagram settings.
        [DataMember(Order = 4)]
        public PortfolioMethodConfiguration Portfolio = new PortfolioMethodConfiguration();

        // Workflow diagram settings.
        [DataMember(Order = 5)]
        public WorkflowMethodConfiguration Workflow = new WorkflowMethodConfiguration();

        // User interface settings.
        [DataMember(Order = 10)]
        public UIConfiguration UserInterface = new UIConfiguration();

        // Custom symbol tags.
        [DataMember(Order = 11)]
        public SymbolTags CustomTags = new SymbolTags();

        // Defaults for new processes.
        [DataMember(Order = 20)]
        public Defaults ProcessDefaults = new Defaults();

        // Process metadata settings.
        [DataMember(Order = 21)]
        public ProcessMetadata ProcessMetadata = new ProcessMetadata();

        // Object data collections.
        [DataMember(Order = 30), JsonConfEditor(Label = "Object Data Collections", Hidden = true)]
        public List<ObjectDataCollection> ObjectDataCollections = new List<ObjectDataCollection>();

        // Logging configuration, which is used by the library internal tooling.
        [DataMember(Order = 40), JsonConfEditor(Label = "$$LoggingConfiguration_Label", HelpText = "$$LoggingConfiguration_HelpText")]
        public NLogLoggingConfiguration Logging { get; set; }

        /// <summary>
        /// Returns the Logging property as it is. The property has no initializer, so this is null
        /// until deserialization or code assigns it.
        /// </summary>
        public ILoggingConfiguration GetLoggingConfiguration()
        {
            return Logging;
        }
    }

    #region Diagram Configurations

    /// <summary>
    /// Base for all diagram methods. The BPMN, flow chart, EPC and portfolio subclasses add
    /// nothing, so for them the configuration is only these mappings.
    /// </summary>
    [DataContract]
    public class MethodConfiguration
    {
        // Mapping definitions for the method.
        [DataMember(Order = 20)]
        public MethodConfigurationSymbols Mappings = new MethodConfigurationSymbols();
    }
    [DataContract]
    public class BPMNCollaborationMethodConfiguration : MethodConfiguration
    {
    }

    [DataContract]
    public class FlowChartMethodConfiguration : MethodConfiguration
    {
    }

    [DataContract]
    public class EPCDiagramMethodConfiguration : MethodConfiguration
    {
    }

    [DataContract]
    public class PortfolioMethodConfiguration : MethodConfiguration
    {
    }

    /// <summary>
    /// Workflow method. Besides the shared mappings, it holds three hex color strings whose
    /// initializers equal the editor defaults: current state #ff0000, next state #ffaaaa and visit
    /// counter #ffff00. It also holds a list of workflow data collections, which the editor labels
    /// by each entry's Workflow field through NameMember.
    /// </summary>
    [DataContract]
    public class WorkflowMethodConfiguration : MethodConfiguration
    {
        // Color for the current state.
        [DataMember(Order = 1), JsonConfEditor(TypeEditor = "color", Label = "Current State", DefaultValue = "#ff0000")]
        public string CurrentStateColor { get; set; } = "#ff0000";

        // Color for the next state.
        [DataMember(Order = 2), JsonConfEditor(TypeEditor = "color", Label = "Next State", DefaultValue = "#ffaaaa")]
        public string NextStateColor { get; set; } = "#ffaaaa";

        // Color for the visit counter.
        [DataMember(Order = 3), JsonConfEditor(TypeEditor = "color", Label = "Visit Counter", DefaultValue = "#ffff00")]
        public string VisitCountColor { get; set; } = "#ffff00";

        // Data collections for the reference model statistics.
        [DataMember(Order = 30), JsonConfEditor(Label = "Data Collections", NameMember = "Workflow")]
        public List<WorkflowDataCollection> DataCollections = new List<WorkflowDataCollection>();
    }
    #endregion Diagram Configurations

    #region Data Collections
    /// <summary>
    /// Data collection bound to one workflow. Its Filter is optional, unlike in
    /// ObjectDataCollection, and Workflow starts as identifier 0 until one is chosen.
    /// </summary>
    [DataContract(Name = "Workflow Data Collection")]
    public class WorkflowDataCollection : DataCollection
    {
        // Workflow.
        [DataMember(Order = 5, IsRequired = true), JsonConfEditor(Label = "Workflow", IsRequired = true),
            MFWorkflow()]
        public MFIdentifier Workflow = new MFIdentifier(0);

        // Object filter for which objects shall be counted in the data collection.
        [DataMember(Order = 10, IsRequired = false), JsonConfEditor(Label = "Filter Conditions", IsRequired = false)]
        public SearchConditionsJA Filter;
    }

    /// <summary>
    /// Data collection over objects selected by a required search filter, with no workflow binding.
    /// The root configuration holds these in ObjectDataCollections, a list the editor hides.
    /// </summary>
    [DataContract(Name = "Object Data Collection")]
    public class ObjectDataCollection : DataCollection
    {

        // Object filter for which objects shall be counted in the data collection.
        [DataMember(Order = 10, IsRequired = true), JsonConfEditor(Label = "Filter Conditions", IsRequired = true)]
        public SearchConditionsJA Filter;
    }

    /// <summary>
    /// Base of WorkflowDataCollection and ObjectDataCollection. GUID is hidden in the editor and
    /// has no initializer, so it is null unless assigned; Description is free text. PropertyDefs
    /// accepts only lookup and multi-select lookup property definitions, may be left empty and
    /// stays null unless set. Schedule is required and is created with the instance.
    /// </summary>
    [DataContract]
    public class DataCollection
    {

        // Unique ID of the data collection.
        [DataMember(Order = 0), JsonConfEditor(Hidden = true)]
        public string GUID;

        // The description of the data collection that can be usesd to reference in logs.
        [DataMember(Order = 1), JsonConfEditor()]
        public string Description;

        // Property definitions shown in the reference model statistics report.
        [DataMember(Order = 20, IsRequired = false), JsonConfEditor(Label = "Property Definitions", IsRequired = false),
            MFPropertyDef(Datatypes = new MFDataType[] { MFDataType.MFDatatypeLookup, MFDataType.MFDatatypeMultiSelectLookup }, AllowEmpty = true)]
        public List<MFIdentifier> PropertyDefs;

        // Execution schedule for the data collection.
        [DataMember(Order = 30, IsRequired = true), JsonConfEditor(Label = "Schedule", IsRequired = true)]
        public DataCollectionSchedule Schedule = new DataCollectionSchedule();

    }

    /// <summary>
    /// Run schedule for a data collection. Period selects 1 hourly, 2 daily, 3 weekly, 4 monthly or
    /// 5 yearly. Each ShowWhen expression compares Period's value as a string so that only the
    /// relevant fields appear: Minute for hourly, DayOfWeek (0 = Sunday) for weekly, Month for
    /// yearly, DayOfMonth for monthly and yearly, and Time for every period but hourly. Interval
    /// and IntervalShift always show. Hidden fields still hold their initial values, so a weekly
    /// schedule also carries Month = 1 and DayOfMonth = 1.
    /// </summary>
    [DataContract]
    public class DataCollectionSchedule
    {
        // Shift from the interval time.
        [DataMember(Order = 1), JsonConfEditor(Label = "Interval Shift", DefaultValue = 0)]
        public int IntervalShift;

        // Period type
        [DataMember(Order = 0, IsRequired = true), JsonConfEditor(Label = "Period", 
            TypeEditor = "options", Options = "{selectOptions:[{label:\"Hourly\", value:1},{label:\"Daily\", value:2},{label:\"Weekly\", value:3},{label:\"Monthly\", value:4},{label:\"Yearly\", value:5}]}",
            IsRequired = true)]
        public int Period = 1;

        // Minute
        [DataMember(Order = 2),
        JsonConfEditor(Label = "Minute", TypeEditor = "options",
        Options = "{selectOptions:[{label:\"00:00\", value:0},{label:\"00:05\", value:5},{label:\"00:10\", value:10},{label:\"00:15\", value:15},{label:\"00:20\", value:20},{label:\"00:25\", value:25},{label:\"00:30\", value:30},{label:\"00:35\", value:35},{label:\"00:40\", value:40},{label:\"00:45\", value:45},{label:\"00:50\", value:50},{label:\"00:55\", value:55}]}",
        DefaultValue = 0,
        Hidden = true,
        ShowWhen = ".parent._children{.key == 'Period' && .value == '1' }"
        )]
        public int Minute;

        // Interval between run occurances.
        [DataMember(Order = 1), JsonConfEditor(Label = "Interval", DefaultValue = 1)]
        public int Interval = 1;

        // Day of the week
        [DataMember(Order = 2),
        JsonConfEditor(Label = "Day", TypeEditor = "options",
            Options = "{selectOptions:[{label:\"Sunday\", value:0},{label:\"Monday\", value:1},{label:\"Thuesday\", value:2},{label:\"Wednesday\", value:3},{label:\"Thursday\", value:4},{label:\"Friday\", value:5},{label:\"Saturday\", value:6}]}",
            Hidden = true,
            ShowWhen = ".parent._children{.key == 'Period' && .value == '3' }")]
        public int DayOfWeek = 1;

        // Month of the year
        [DataMember(Order = 2), 
        JsonConfEditor(Label = "Month", TypeEditor = "options", 
            Options = "{selectOptions:[{label:\"January\", value:1},{label:\"February\", value:2},{label:\"March\", value:3},{label:\"April\", value:4},{label:\"Mai\", value:5},{label:\"June\", value:6},{label:\"July\", value:7},{label:\"August\", value:8},{label:\"September\", value:9},{label:\"October\", value:10},{label:\"November\", value:11},{label:\"December\", value:12}]}",
            Hidden = true,
            ShowWhen = ".parent._children{.key == 'Period' && .value == '5' }"
            )]
        public int Month = 1;

        // Day of the month
        [DataMember(Order = 3),
        JsonConfEditor(Label = "Day", TypeEditor = "options", 
            Options = "{selectOptions:[{label:\"01\", value:1},{label:\"02\", value:2},{label:\"03\", value:3},{label:\"04\", value:4},{label:\"05\", value:5},{label:\"06\", value:6},{label:\"07\", value:7},{label:\"08\", value:8},{label:\"09\", value:9},{label:\"10\", value:10},{label:\"11\", value:11},{label:\"12\", value:12},{label:\"13\", value:13},{label:\"14\", value:14},{label:\"15\", value:15},{label:\"16\", value:16},{label:\"17\", value:17},{label:\"18\", value:18},{label:\"19\", value:19},{label:\"20\", value:20},{label:\"21\", value:21},{label:\"22\", value:22},{label:\"23\", value:23},{label:\"24\", value:24},{label:\"25\", value:25},{label:\"26\", value:26},{label:\"27\", value:27},{label:\"28\", value:28},{label:\"29\", value:29},{label:\"30\", value:30},{label:\"31\", value:31}]}",
            Hidden = true,
            ShowWhen = ".parent._children{.key == 'Period' && (.value == '4' || .value == '5') }"
            )]
        public int DayOfMonth = 1;

        // Time of the day
        [DataMember(Order = 4),
        JsonConfEditor(Label = "Time", TypeEditor = "time",
            DefaultValue = "00:00:00",
            Hidden = true,
            ShowWhen = ".parent._children{.key == 'Period' && (.value == '2' || .value == '3' || .value == '4' || .value == '5') }")]
        public TimeSpan Time = new TimeSpan(0);
    }
    #endregion

    #region Symbol Mappings 
    /// <summary>
    /// Mapping set of one diagram method; symbols and edges use the same Symbol class.
    /// AcceptAllCustomTags is true here, while a Symbol's own flag defaults to false.
    /// </summary>
    [DataContract]
    public class MethodConfigurationSymbols
    {
        // Accept all custom tags by default in symbols and edges.
        [DataMember]
        public bool AcceptAllCustomTags = true;

        // Symbol mapping definitions.
        [DataMember]
        public List<Symbol> Symbols = new List<Symbol>();

        // Edge mapping definitions.
        [DataMember]
        public List<Symbol> Edges = new List<Symbol>();
    }

    /// <summary>
    /// Maps one diagram symbol or edge to the object types, classes and tag references it accepts;
    /// all three lists start empty.
    /// </summary>
    [DataContract]
    public class Symbol
    {
        // Display name of the symbol for the diagramming method
        [DataMember]
        public string Name = "";

        // Flag if the symbol is enabled.
        [DataMember]
        public bool Enabled = true;

        // Accept all custom tags.
        [DataMember]
        public bool AcceptAllCustomTags = false;

        // MF Objects types to accept
        [DataMember]
        public List<ObjectType> ObjectTypes = new List<ObjectType>();

        // MF Classes to accept
        [DataMember]
        public List<ClassType> ClassTypes = new List<ClassType>();

        // Symbols Tags.
        [DataMember]
        public List<SymbolTagReference> SymbolTags = new List<SymbolTagReference>();

        /// <summary>
        /// Value equality over all six members. Lists are compared with SequenceEqual, which calls
        /// each element's Equals override, so order matters: object types [A, B] and [B, A] make
        /// two symbols unequal. Anything that is not a Symbol, null included, yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            Symbol sym = obj as Symbol;
            if (sym == null)
            {
                return false;
            }
            else
            {
                // The checks short-circuit, so a Name or flag mismatch ends the comparison before
                // any list is walked.
                return this.Name.Equals(sym.Name)
                    && this.Enabled.Equals(sym.Enabled)
                    && this.AcceptAllCustomTags.Equals(sym.AcceptAllCustomTags)
                    && this.ObjectTypes.SequenceEqual(sym.ObjectTypes)
                    && this.ClassTypes.SequenceEqual(sym.ClassTypes)
                    && this.SymbolTags.SequenceEqual(sym.SymbolTags);
            }
        }
    }

    /// <summary>
    /// Holds one object-type identifier picked in the configuration editor.
    /// </summary>
    [DataContract]
    public class ObjectType
    {
        [DataMember()]
        [MFiles.VAF.Configuration.MFObjType()]
        public MFIdentifier Identifier;

        /// <summary>
        /// Equal only to another ObjectType whose Identifier matches by MFIdentifier.Equals.
        /// Symbol.Equals reaches this through SequenceEqual.
        /// </summary>
        public override bool Equals(object obj)
        {
            ObjectType ot = obj as ObjectType;
            if (ot == null)
            {
                return false;
            }
            else
            {
                return this.Identifier.Equals(ot.Identifier);
            }
        }
    }


    /// <summary>
    /// Holds one class identifier picked in the configuration editor.
    /// </summary>
    [DataContract]
    public class ClassType
    {
        [DataMember()]
        [MFiles.VAF.Configuration.MFClass()]
        public MFIdentifier Identifier;

        /// <summary>
        /// Equal only to another ClassType whose Identifier matches by MFIdentifier.Equals; any
        /// other object, null included, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            ClassType ct = obj as ClassType;
            if (ct == null)
            {
                return false;
            }
            else
            {
                return this.Identifier.Equals(ct.Identifier);
            }
        }
    }
    #endregion Symbol Mappings
}
