/*
 * Hands out an IEntitlementSynchronizer by asking the injected service provider on each call to
 * Create. It keeps no state beyond the provider.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory
{
#pragma warning disable S1104 // Fields should not have public accessibility
    public class EntitlementSynchronizerFactory : IEntitlementSynchronizerFactory
    {
        #region --- member Variables ---
        private readonly IServiceProvider serviceProvider;
        #endregion --- member Variables ---

        #region --- Constructors ---
        public EntitlementSynchronizerFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }
        #endregion --- Constructors ---

        #region --- Interface Methods/Properties IEntitlementSynchronizerFactory ---
        /// <summary>
        /// The standard GetService extension returns null when no IEntitlementSynchronizer is
        /// registered. Whether each call gives a new instance depends on how the service was
        /// registered.
        /// </summary>
        public IEntitlementSynchronizer Create()
        {
            return serviceProvider.GetService<IEntitlementSynchronizer>();
        }
        #endregion --- Interface Methods/Properties IEntitlementSynchronizerFactory ---
    }
}
