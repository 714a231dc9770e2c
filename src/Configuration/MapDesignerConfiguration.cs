using System;
using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;
using System.ComponentModel;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Designer Configurations.
    /// </summary>
    [DataContract]
    public class MapDesignerConfiguration
    {
        /// <summary>
        /// User groups that are allowed to edit the Maps.
        /// </summary>
        [DataMember(Order = 1)]
        [MFUserGroup(AllowEmpty = true)]
        [JsonConfEditor(Label = "Edit Allowed For")]
        public MFIdentifier[] AllowEditFor = new MFIdentifier[0];

        /// <summary>
        /// Designer UI Configurations.
        /// </summary>
        [DataMember(Order = 5)]
        public MapDesignerUIConfiguration UI = new MapDesignerUIConfiguration();

        /// <summary>
        /// General Map Configurations.
        /// </summary>
        [DataMember(Order = 6)]
        public MapDesignerMapConfiguration Map = new MapDesignerMapConfiguration();

        /// <summary>
        /// Smart Object Node Configurations.
        /// </summary>
        [DataMember(Order = 7)]
        [JsonConfEditor(Label = "Smart Node")]
        public MapDesignerSmartNodeConfiguration SmartNode = new MapDesignerSmartNodeConfiguration();
    }
}
