/*
 * Saves agent settings as key/value pairs through the IAgentSettingBusiness service fetched from
 * the shared service provider; SetPasswordExpiredAsync is a fixed-key wrapper over
 * UpdateValueAsync.
 */
using Core.Business;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Core.Model;
using VELVEREN.Win32.Utilities.DI;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities
{
    public class UnifiedAgentSettings
    {
        private readonly ILogger<UnifiedAgentSettings> logger;
        private readonly IAgentSettingBusiness agentSettingBusiness;

        public UnifiedAgentSettings() : this(EvviNo.Hub.Logging.Log.CreateLogger<UnifiedAgentSettings>())
        {
        }

        /// <summary>
        /// The settings service comes from ServiceProviderHandle, so that provider must be set up
        /// before this object is created.
        /// </summary>
        public UnifiedAgentSettings(ILogger<UnifiedAgentSettings> logger)
        {
            var serviceProvider = ServiceProviderHandle.ServiceProvider;
            this.agentSettingBusiness = serviceProvider.GetService<IAgentSettingBusiness>();
            this.logger = logger;
        }

        public async Task SetPasswordExpiredAsync(string value)
        {
            // Stores the value under the key PasswordExpired exactly as given.
            await this.UpdateValueAsync("PasswordExpired", value);
        }

        public async Task UpdateValueAsync(string key, string value)
        {
            try
            {
                logger.LogError("Updating the agent setting key: {key} ", key);
                var agentSettingModel = new AgentSettingModel()
                {
                    Key = key,
                    Value = value,
                };

                await agentSettingBusiness.SaveAgentSettingAsync(agentSettingModel);
            }
            catch (System.Exception e)
            {
                // The exception is logged with its key and then rethrown, so callers still see the
                // failure.
                logger.LogError(e, "Exception occurred while updating agent setting key {key}", key);
                throw;
            }
        }
    }
}
