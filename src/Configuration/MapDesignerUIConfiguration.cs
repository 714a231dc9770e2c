using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;
using System.ComponentModel;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Designer UI Configurations.
    /// </summary>
    [DataContract]
    public class MapDesignerUIConfiguration
    {
        /// <summary>
        /// Whether to show grid in the editor.
        /// </summary>
        [DataMember(Order = 1)]
        [JsonConfEditor(Label = "Grid Visible")]
        public bool EditorGridVisible = false;

        /// <summary>
        /// Grid style.
        /// </summary>
        [DataMember(Order = 2)]
        [JsonConfEditor(Label = "Grid Style")]
        public DesignerUIGridStyle EditorGridStyle = DesignerUIGridStyle.Dots;

        /// <summary>
        /// Whether to show scale in the editor.
        /// </summary>
        [DataMember(Order = 5)]
        [JsonConfEditor(Label="Scale Visible")]
        public bool EditorScaleVisible = false;

        /// <summary>
        /// Display mode.
        /// </summary>
        [DataMember(Order = 10)]
        [JsonConfEditor(Label = "Display Mode", TypeEditor = "options", Options = "{selectOptions:[{label:\"Endless\", value:\"ENDLESS\"},{label:\"Page\", value:\"PAGE\"}]}")]
        public string EditorDisplayMode = "ENDLESS";

        /// <summary>
        /// Whether the snaplines should be active.
        /// </summary>
        [DataMember(Order = 15)]
        [JsonConfEditor(Label = "Active Snaplines")]
        public bool EditorSnaplinesActive = true;

        /// <summary>
        /// Whether to show navigator in the editor.
        /// </summary>
        [DataMember(Order = 20)]
        [JsonConfEditor(Label = "Navigator Visible")]
        public bool EditorNavigatorVisible = false;

        /// <summary>
        /// Whether to show the colors under sections.
        /// </summary>
        [DataMember(Order = 21)]
        [JsonConfEditor(Label = "Show Sections on Color Palettes")]
        public bool ColorsShowSections = true;

        /// <summary>
        /// Whether the user is allowed to pan the Map.
        /// </summary>
        [DataMember(Order = 30)]
        [JsonConfEditor(Label = "Allow Panning (Viewer)")]
        public bool ViewerPanningAllowed = true;

        /// <summary>
        /// Whether the user is allowed to select a Map.
        /// </summary>
        [DataMember(Order = 31)]
        [JsonConfEditor(Label = "Allow Selection (Viewer)")]
        public bool ViewerSelectionAllowed = true;

        /// <summary>
        /// Whether to show the viewer toolbar.
        /// </summary>
        [DataMember(Order = 32)]
        [JsonConfEditor(Label = "Show Toolbar (Viewer)")]
        public bool ViewerShowToolbar = true;

        /// <summary>
        /// Viewer initial zooming ratio.
        /// </summary>
        [DataMember(Order = 33)]
        [JsonConfEditor(Label = "Zooming Ratio (Viewer)", TypeEditor = "options", Options = "{selectOptions:[{label:\"Fit\", value:\"-1\"},{label:\"Page Width\", value:\"-2\"},{label:\"Height\", value:\"-3\"},{label:\"100%\", value:\"1\"}]}")]
        public string ViewerZooming = "-2";

        /// <summary>
        /// Loading indicator color.
        /// </summary>
        [DataMember(Order = 35)]
        [JsonConfEditor(TypeEditor = "color", Label = "Loading Indicator Color", DefaultValue = "#eeeeee")]
        public string LoadingIndicatorColor = "#eeeeee";


        /// <summary>
        /// Loading indicator color when highlighted.
        /// </summary>
        [DataMember(Order = 36)]
        [JsonConfEditor(TypeEditor = "color", Label = "Loading Indicator Highlight Color", DefaultValue = "#00dd00")]
        public string LoadingIndicatorHighlightColor = "#00dd00";
    }
}
