/*
 * Defines a configuration manager for any TConfig class with a parameterless constructor, keeping
 * its settings in the vault and limiting access to system administrators.
 */
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.Logging;
using MFilesAPI;
using System.Resources;

namespace RensaZo.Configuration
{
    class ConfigurationManager<TConfig> : SecureConfigurationManager<TConfig>
        where TConfig : class, new()
    {
        public ConfigurationManager()
            : base("MFiles.RensaZo.Configuration", "AdminConfiguration", SecurityAttribute.UserLevel.SystemAdmin, null)

        {
            // Replaces the base storage so settings go to the vault's admin configuration named
            // values.
            this.Storage = new ConfigurationStorageInVault(MFNamedValueType.MFAdminConfiguration);
        }
    }
}
