using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using System.ComponentModel;
using MFiles.VAF.Configuration.AdminConfigurations;
using MFilesAPI;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for UI configurations.
    /// </summary>
    [DataContract]
    public class UIConfiguration
    {
        /// <summary>
        /// Whether to place the editor tab on top.
        /// </summary>
        [DataMember(Order = 5)]
        public bool ShowMapTabOnTop = false;

        /// <summary>
        /// Whether to maximize the editor.
        /// </summary>
        [DataMember(Order = 6)]
        public bool ShowMapEditorMaximized = false;

        /// <summary>
        /// Whether to disable the preview print command.
        /// </summary>
        [DataMember(Order = 7)]
        public bool DisablePreviewPrint = true;

        /// <summary>
        /// Whether to show svg preview or not
        /// </summary>
        [DataMember(Order = 8)]
        public bool WebAccessDefaultSVGPreview = false;

        /// <summary>
        /// Color used in editor to highlight the selected maps.
        /// </summary>
        [DataMember(Order = 9)]
        [JsonConfEditor(TypeEditor = "color", Label = "Highlight Color", DefaultValue = "#ff7f27")]
        public string HighlightColor { get; set; } = "#ff7f27";

        /// <summary>
        /// Color used in editor to draw commands.
        /// </summary>
        [DataMember(Order = 9)]
        [JsonConfEditor(TypeEditor = "color", Label = "Command Color", DefaultValue = "#c0c0c0")]
        public string CommandColor { get; set; } = "#c0c0c0";

        /// <summary>
        /// Color used in editor to draw disabled commands.
        /// </summary>
        [DataMember(Order = 9)]
        [JsonConfEditor(TypeEditor = "color", Label = "Command Disabled Color", DefaultValue = "#e8e8e8")]
        public string CommandDisabledColor { get; set; } = "#e8e8e8";

        /// <summary>
        /// Maximum search results options.
        /// </summary>
        [DataMember(Order = 10)]
        public string MaximumSearchResults = "*50 100 250 500 0";

        /// <summary>
        /// View used as hub for Map Objects.
        /// </summary>
        [DataMember(Order = 11)]
        [JsonConfEditor(Hidden = true)]
        [MFView]
        public MFIdentifier MapObjectsView = new MFIdentifier(0);

        /// <summary>
        /// Map Configurations.
        /// </summary>
        [DataMember(Order = 30)]
        public MapConfiguration MapConfiguration = new MapConfiguration();

        /// <summary>
        /// Home View Configuration.
        /// </summary>
        [DataMember(Order = 40)]
        public HomeViewConfiguration MapOverView = new HomeViewConfiguration();
    }
}
