using System.Runtime.Serialization;
using MFiles.VAF.Configuration;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Color Palette Configurations.
    /// </summary>
    [DataContract]
    public class MapColorPaletteConfiguration
    {
        /// <summary>
        /// Name of the color palette.
        /// </summary>
        [DataMember()]
        public string Name = "";

        /// <summary>
        /// Colors defined in the color palette.
        /// </summary>
        [DataMember()]
        public MapPaletteColor[] Colors = new MapPaletteColor[0];
    }
}
