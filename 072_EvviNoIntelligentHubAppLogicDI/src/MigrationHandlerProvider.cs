/*
 * Supplies migration handlers in run order: the service provider is kept from construction, and
 * each request resolves every registered IMigrationHandler and sorts them by SequenceOfMigration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Migration;

namespace EvviNo.IntelligentHub.App.Logic.DI
{
    /// <summary>
    /// The provider class.
    /// </summary>
    public class MigrationHandlerProvider : IMigrationHandlerProvider
    {
        private IServiceProvider Provider { get; }

        public MigrationHandlerProvider(IServiceProvider provider)
        {
            Validator.ValidateObject(provider, nameof(provider));

            Provider = provider;
        }

        /// <inheritdoc/>
        public List<IMigrationHandler> GetMigrationHandlers()
        {
            // OrderBy sorts ascending and is stable, so equal sequence numbers keep registration
            // order; with no handlers registered the list is empty.
            return Provider.GetServices<IMigrationHandler>().
                      OrderBy(x => x.SequenceOfMigration).ToList();
        }
    }
}
