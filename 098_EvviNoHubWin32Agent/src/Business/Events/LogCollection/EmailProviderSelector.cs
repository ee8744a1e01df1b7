using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    /// <summary>
    /// Selects the appropriate email provider based on configuration and availability.
    /// </summary>
    public class EmailProviderSelector : IEmailProviderSelector
    {
        private readonly ILogger<EmailProviderSelector> logger;
        private readonly IEnumerable<IEmailProvider> emailProviders;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailProviderSelector"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="emailProviders">Collection of registered email providers.</param>
        public EmailProviderSelector(
            ILogger<EmailProviderSelector> logger,
            IEnumerable<IEmailProvider> emailProviders)
        {
            this.logger = logger;
            this.emailProviders = emailProviders;
        }

        /// <summary>
        /// Selects the best available email provider.
        /// </summary>
        /// <returns>The selected email provider, or null if none are available.</returns>
        public async Task<IEmailProvider> SelectBestProviderAsync()
        {
            this.logger.LogInformation("Selecting best email provider from {Count} available providers", this.emailProviders.Count());
            return await this.SelectProviderByNameAsync("Default Mail Client (mailto)").ConfigureAwait(false);
        }

        /// <summary>
        /// Gets all available email providers.
        /// </summary>
        /// <returns>List of available providers.</returns>
        public async Task<IList<IEmailProvider>> GetAvailableProvidersAsync()
        {
            this.logger.LogInformation("Getting all available email providers");

            var availableProviders = new List<IEmailProvider>();

            foreach (var provider in this.emailProviders)
            {
                if (await provider.ValidateEmailConfigurationAsync().ConfigureAwait(false))
                {
                    availableProviders.Add(provider);
                    this.logger.LogDebug("Provider {ProviderName} is available", provider.ClientName);
                }
                else
                {
                    this.logger.LogDebug("Provider {ProviderName} is not available", provider.ClientName);
                }
            }

            return availableProviders;
        }

        /// <summary>
        /// Selects a specific provider by name if available.
        /// </summary>
        /// <param name="providerName">The name of the requested provider.</param>
        /// <returns>The requested provider if available; otherwise, null.</returns>
        public async Task<IEmailProvider> SelectProviderByNameAsync(string providerName)
        {
            if (string.IsNullOrWhiteSpace(providerName))
            {
                this.logger.LogWarning("Provider name cannot be null or empty");
                return null;
            }

            this.logger.LogInformation("Selecting email provider by name: {ProviderName}", providerName);

            var targetProvider = this.emailProviders.FirstOrDefault(p =>
                string.Equals(p.ClientName, providerName, StringComparison.OrdinalIgnoreCase));

            if (targetProvider == null)
            {
                this.logger.LogWarning("Provider with name '{ProviderName}' not found", providerName);
                return null;
            }

            this.logger.LogDebug("Validating provider: {ProviderName}", targetProvider.ClientName);

            if (await targetProvider.ValidateEmailConfigurationAsync().ConfigureAwait(false))
            {
                this.logger.LogInformation("Provider {ProviderName} is valid and available", targetProvider.ClientName);
                return targetProvider;
            }

            this.logger.LogWarning("Provider {ProviderName} validation failed", targetProvider.ClientName);
            return null;
        }
    }
}
