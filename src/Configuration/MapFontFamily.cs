using System.Runtime.Serialization;
using MFiles.VAF.Configuration;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Font Family Name Configurations.
    /// </summary>
    [DataContract]
    public class MapFontFamily
    {
        /// <summary>
        /// Font family name.
        /// </summary>
        [DataMember()]
        [JsonConfEditor(Label = "Name", DefaultValue = "", IsRequired = true)]
        public string Name = "";
    }
}
