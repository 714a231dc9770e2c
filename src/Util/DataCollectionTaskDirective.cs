/*
 * Defines a serializable task directive that can carry workflow and object data collections to a
 * task.
 */
using MFiles.VAF.AppTasks;
using RensaZo.Configuration;
using System.Runtime.Serialization;

namespace RensaZo.Util
{
    [DataContract]
    public class DataCollectionTaskDirective : TaskDirective
    {
        /// <summary>
        /// Not required, so either collection may be absent and then deserializes as null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public WorkflowDataCollection wfcollection;

        [DataMember(IsRequired = false)]
        public ObjectDataCollection objcollection;

    }
}
