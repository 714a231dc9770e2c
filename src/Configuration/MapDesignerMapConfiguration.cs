using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;
using System.ComponentModel;


namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Designer Map Configurations.
    /// </summary>
    [DataContract]
    public class MapDesignerMapConfiguration
    {
        /// <summary>
        /// Whether to show the M-Files icons on the Maps.
        /// </summary>
        [DataMember(Order = 1)]
        [JsonConfEditor(Label = "MF-Icons Visible")]
        public bool MapMFIconsVisible = true;

        /// <summary>
        /// Size of the M-Files icons on the Maps.
        /// </summary>
        [DataMember(Order = 2)]
        [JsonConfIntegerEditor(Label = "MF-Icon Size (mm)", Min = 1, Max = 10)]
        public int MapMFIconSize = 4;

        /// <summary>
        /// Whether to show the commands on the Maps.
        /// </summary>
        [DataMember(Order = 5)]
        [JsonConfEditor(Label = "Commands Visible")]
        public bool MapCommandsVisible = true;

        /// <summary>
        /// Size of the command text on the Maps.
        /// </summary>
        [DataMember(Order = 6)]
        [JsonConfIntegerEditor(Label = "Command Size (pt)", Min = 4, Max = 100)]
        public int MapCommandSize = 12;

        /// <summary>
        /// Whether use indication that the command execution is in progress.
        /// </summary>
        [DataMember(Order = 7)]
        [JsonConfEditor(Label = "Command Execution Indicator")]
        public bool MapCommandExecIndicator = false;

        /// <summary>
        /// Time in milliseconds for indicating the command execution.
        /// </summary>
        [DataMember(Order = 8)]
        [JsonConfIntegerEditor(Label = "Execution Indicator Timeout (ms)", Min = 500, Max = 5000)]
        public int MapCommandExecIndicatorTimeout = 1250;

        /// <summary>
        /// Whether to indicate execution error.
        /// </summary>
        [DataMember(Order = 9)]
        [JsonConfEditor(Label = "Indicate Execution Error")]
        public bool MapCommandExecIndicateError = false;

        /// <summary>
        /// The preferred font family and fallback font family names.
        /// </summary>
        [DataMember(Order = 15)]
        [JsonConfEditor(Label = "Preferred Font", TypeEditor = "options", Options = "{selectOptions:[{label:\"Lato\", value:\"Lato\"},{label:\"Segoe UI\", value:\"Segoe UI\"},{label:\"Arial\", value:\"Arial\"},{label:\"Courier New\", value:\"Courier New\"},{label:\"Georgia\", value:\"Georgia\"},{label:\"Lucida\", value:\"Lucida\"},{label:\"Lucida Sans\", value:\"Lucida Sans\"},{label:\"Palatino\", value:\"Palatino\"},{label:\"Tahoma\", value:\"Tahoma\"},{label:\"Times New Roman\", value:\"Times New Roman\"},{label:\"Trebuchet MS\", value:\"Trebuchet MS\"},{label:\"Verdana\", value:\"Verdana\"}]}")]
        public string FontPreferred = "Arial";

    }
}
