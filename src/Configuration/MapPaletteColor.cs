using System.Runtime.Serialization;
using MFiles.VAF.Configuration;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Color Palette Item Configurations.
    /// </summary>
    [DataContract]
    public class MapPaletteColor
    {
        /// <summary>
        /// Hexidecimal color name (i.e. #ff884c).
        /// </summary>
        [DataMember()]
        [JsonConfEditor(TypeEditor = "color", Label = "Color", DefaultValue = "#ffffff", IsRequired = true)]
        public string Color = "#ffffff";

        /// <summary>
        /// Color index inside the color palette.
        /// </summary>
        [DataMember()]
        public string Name = "";
    }
}
