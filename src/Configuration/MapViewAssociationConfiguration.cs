using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map-related view association configurations.
    /// </summary>
    [DataContract]
    public class MapViewAssociationConfiguration
    {
        /// <summary>
        /// User groups that are allowed to edit the Maps.
        /// </summary>
        [DataMember(Order = 1)]
        [MFUserGroup(AllowEmpty = true)]
        [JsonConfEditor(Label = "Edit Allowed For")]
        public MFIdentifier[] AllowEditFor = new MFIdentifier[0];
    }
}
