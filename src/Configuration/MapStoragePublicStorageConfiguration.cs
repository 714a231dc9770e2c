using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;
using MFiles.VAF.AppTasks;
using MFiles.VAF;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Public Storage Configurations.
    /// </summary>
    [DataContract]
    public class MapStoragePublicStorageConfiguration
    {
        /// <summary>
        /// Groups that are allowed to edit the public storage.
        /// </summary>
        [DataMember(Order = 1)]
        [MFUserGroup(AllowEmpty = true)]
        [JsonConfEditor(Label = "Edit Allowed For")]
        public MFIdentifier[] AllowEditFor = new MFIdentifier[0];
    }
}
