using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Storage Configurations.
    /// </summary>
    [DataContract]
    public class MapStorageConfiguration
    {
        /// <summary>
        /// Map tree configurations.
        /// </summary>
        [DataMember(Order = 1)]
        public MapStorageTreeConfiguration Tree = new MapStorageTreeConfiguration();

        /// <summary>
        /// Map tooltip configuration.
        /// </summary>
        [DataMember(Order = 2)]
        public MapStorageTooltipConfiguration Tooltip = new MapStorageTooltipConfiguration();

        /// <summary>
        /// Public storage configuration.
        /// </summary>
        [DataMember(Order = 5)]
        [JsonConfEditor( Label = "Public Storage" )]
        public MapStoragePublicStorageConfiguration PublicStorage = new MapStoragePublicStorageConfiguration();
    }
}
