using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;
using MFiles.VAF.AppTasks;
using MFiles.VAF;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Tooltip Configurations.
    /// </summary>
    [DataContract]
    public class MapStorageTooltipConfiguration
    {
        /// <summary>
        /// Whether the tooltip is visible or not.
        /// </summary>
        [DataMember(Order = 1)]
        public bool Visible = true;

        /// <summary>
        /// Delay before showing the tooltip.
        /// </summary>
        [DataMember(Order = 2)]
        [JsonConfIntegerEditor(Label = "Delay (ms)", Min = 0, Max = 5000 )]
        public int Delay = 1500;

        /// <summary>
        /// Image size.
        /// </summary>
        [DataMember(Order = 3)]
        [JsonConfIntegerEditor(Label = "Image Size (px)", Min = 1, Max = 500)]
        public int ImageSize = 256;
    }
}
