/*
 * Resolves the executor for a resource type and action by asking the service provider for a keyed
 * IResourceActionExecutor registration. It keeps no state beyond the provider.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using System;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory
{
#pragma warning disable S1104 // Fields should not have public accessibility
    public class ResourceActionExecutorFactory : IResolveActionExecutor
    {
        #region --- member Variables ---
        private readonly IServiceProvider serviceProvider;
        #endregion --- member Variables ---

        #region --- Constructors ---
        public ResourceActionExecutorFactory(IServiceProvider serviceProvider) 
        {
            this.serviceProvider = serviceProvider;
        }
        #endregion --- Constructors ---

        #region --- Interface Methods/Properties ---
        public IResourceActionExecutor GetResourceActionExecutor(ResourceType resourceType, string actionType)
        {
            // The key is the enum name, a colon, then the action string. For example, APPS with
            // "INSTALL" gives "APPS:INSTALL". The action string is used as given, so its case must
            // match the registered key.
            return serviceProvider.GetService<IResourceActionExecutor>($"{resourceType}:{actionType}");
        }
        #endregion --- Interface Methods/Properties ---
    }
}
