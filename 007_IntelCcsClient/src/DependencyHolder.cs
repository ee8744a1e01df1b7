/*
 * Groups the module control client, client settings and provisioning parameters of one execution
 * so they can be handed to the module resolver as a single argument. The constructor requires all
 * three to be non-null.
 */
namespace Intel.Ccs.Client
{
    using System;
    using Intel.Ccs.Client.Clients;
    using Intel.Ccs.Client.Settings;

    internal class DependencyHolder
    {
        public IModuleControlClient ModuleControlClient { get; }

        public ClientSettingsDto ClientSettings { get; }

        public ProvisioningParameters ProvisioningParameters { get; }

        public DependencyHolder(IModuleControlClient moduleControlClient, ClientSettingsDto clientSettings, ProvisioningParameters provisioningParameters)
        {
            ModuleControlClient = moduleControlClient ?? throw new ArgumentNullException(nameof(moduleControlClient));
            ClientSettings = clientSettings ?? throw new ArgumentNullException(nameof(clientSettings));
            ProvisioningParameters = provisioningParameters ?? throw new ArgumentNullException(nameof(provisioningParameters));
        }
    }
}
