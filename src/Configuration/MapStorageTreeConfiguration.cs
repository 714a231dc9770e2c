using System.Linq;
using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Tree Configurations.
    /// </summary>
    [DataContract]
    public class MapStorageTreeConfiguration
    {
        /// <summary>
        /// What storage is opened from the beginning.
        /// </summary>
        [DataMember(Order = 1)]
        [JsonConfEditor(Label = "Open Storage", TypeEditor = "options", Options = "{selectOptions:[{label:\"Public\", value:1},{label:\"Personal\", value:2}]}")]
        public int StorageOpen = 1;

        /// <summary>
        /// Whether tiles or the path is displayed.
        /// </summary>
        [DataMember(Order = 2)]
        [JsonConfEditor(Label = "Display Mode", TypeEditor = "options", Options = "{selectOptions:[{label:\"Tiles\", value:1},{label:\"Names\", value:2}]}")]
        public int DisplayMode = 1;

        /// <summary>
        /// Tile size in pixels.
        /// </summary>
        [DataMember(Order = 3)]
        [JsonConfIntegerEditor(Label = "Tile Size (px)", Min = 1, Max = 500)]
        public int TileSize = 76;
    }
}
