using System.Runtime.Serialization;
using MFiles.VAF.Configuration;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Font Configurations.
    /// </summary>
    [DataContract]
    public class MapFontConfiguration
    {
        /// <summary>
        /// Font Family to be used.
        /// </summary>
        [DataMember(Order = 1)]
        [JsonConfEditor(Label = "Families", IsRequired = true)]
        public MapFontFamily[] Family = new MapFontFamily[0];

        /// <summary>
        /// Font Sizes to be used.
        /// </summary>
        [DataMember(Order = 2)]
        [JsonConfEditor(Label = "Sizes", IsRequired = true)]
        public int[] Size = new int[0];
    }
}
