/*
 * Resolves an IMetadataProvider from the service container, using the name of the requested
 * MetadataProviderType as the registration key.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    public class MetadataProviderFactory : IMetadataProviderFactory
    {
        private readonly IServiceProvider provider;

        public MetadataProviderFactory(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public IMetadataProvider Create(MetadataProviderType type)
        {
            // The key is the enum member name as ToString returns it, so renaming a member changes
            // which registration is looked up.
            return provider.GetService<IMetadataProvider>(type.ToString());
        }
    }
}
