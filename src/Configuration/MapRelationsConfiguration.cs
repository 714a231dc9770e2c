using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;
using MFiles.VAF.Extensions;
using MFiles.VAF.Configuration.Domain.Dashboards;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Related Relation Configurations.
    /// </summary>
    [DataContract]
    public class MapRelationsConfiguration
    {
        /// <summary>
        /// Whether we store relation objects ourselves or not.
        /// </summary>
        [DataMember(Order = 5)]
        [JsonConfEditor(Label="Create And Maintain")]
        public bool StoreRelations = false;

        /// <summary>
        /// Groups that are allowed to edit relations.
        /// </summary>
        [DataMember(Order = 1)]
        [MFUserGroup(AllowEmpty = true)]
        [JsonConfEditor(Label = "Edit Allowed For")]
        public MFIdentifier[] AllowEditFor = new MFIdentifier[0];
    }

}
