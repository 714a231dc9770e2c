using System;
using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;
using System.ComponentModel;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Smart Object Node Configurations.
    /// </summary>
    [DataContract]
    public class MapDesignerSmartNodeConfiguration
    {
        /// <summary>
        /// Background color of the Smart Object Node.
        /// </summary>
        [DataMember(Order = 1)]
        [JsonConfEditor(TypeEditor = "color", Label = "Background Color", DefaultValue = "#eeece1")]
        public string BackgroundColor = "#eeece1";

        /// <summary>
        /// Corners rounding ratio of the Smart Object Node.
        /// </summary>
        [DataMember(Order = 5)]
        [JsonConfIntegerEditor(Label = "Corners Rounding", Min = 0, Max = 500)]
        public int CornersRounding = 100;
    }
}
