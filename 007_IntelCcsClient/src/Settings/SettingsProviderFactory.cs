/*
 * Creates a SettingsProvider for one module id, taking the module control client, client settings
 * and provisioning parameters from the dependency holder.
 */
using System;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Settings
{
    internal class SettingsProviderFactory : ISettingsProviderFactory
    {
        public SettingsProvider Create(DependencyHolder dependencyHolder, string moduleId)
        {
            if (dependencyHolder == null)
                throw new ArgumentNullException(nameof(dependencyHolder));
            
            // Null members of the holder surface as ArgumentNullException from the
            // SettingsProvider constructor.
            if (string.IsNullOrWhiteSpace(moduleId))
                throw new ArgumentException("ModuleId cannot be null or empty", nameof(moduleId));
            
            return new SettingsProvider(dependencyHolder.ModuleControlClient, dependencyHolder.ClientSettings, dependencyHolder.ProvisioningParameters, moduleId);
        }
    }
}
