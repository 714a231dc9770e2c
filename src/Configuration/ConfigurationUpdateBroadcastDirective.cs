/*
 * Wraps a complete RensaZoConfigurationV2 in a broadcast directive so that a configuration change
 * can be sent as a broadcast.
 */
using MFiles.VAF.AppTasks;
using System.Runtime.Serialization;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Create Configuration Update broadcast 
    /// </summary>
    [DataContract]
    public class ConfigurationUpdateBroadcastDirective: BroadcastDirective
    {
        /// <summary>
        /// Serialized as part of the directive, so the configuration type must be data-contract
        /// serializable.
        /// </summary>
        [DataMember]
        public RensaZoConfigurationV2 newConfig;

        public ConfigurationUpdateBroadcastDirective(RensaZoConfigurationV2 newConfig)
        {
            this.newConfig = newConfig;
        }
    }
}
