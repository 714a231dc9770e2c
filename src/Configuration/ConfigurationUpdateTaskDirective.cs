using MFiles.VAF.AppTasks;
using System.Runtime.Serialization;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Serialized with the queued task, carrying both configurations so processing can compare old
    /// against new.
    /// </summary>
    [DataContract]
    public class ConfigurationUpdateTaskDirective
       : TaskDirective
    {
        // Add constructor and allocate to property if you would like to add
        // parameters to your effort.
        public ConfigurationUpdateTaskDirective(RensaZoConfigurationV2 oldConfig, RensaZoConfigurationV2 newConfig)
        {
            this.oldConfig = oldConfig;
            this.newConfig = newConfig;
        }
        /// <summary>
        /// Only DataMember fields survive serialization.
        /// </summary>
        [DataMember]
        public RensaZoConfigurationV2 oldConfig;
        [DataMember]
        public RensaZoConfigurationV2 newConfig;
    }
}
