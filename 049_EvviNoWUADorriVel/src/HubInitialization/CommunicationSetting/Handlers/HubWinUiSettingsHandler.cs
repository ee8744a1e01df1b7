/*
 * Updates the host's stored settings entry for the WinUI hub client with the remote assembly name
 * and path taken from client security information, and disables admin for that entry.
 * UpdateSettingsAsync looks up security info under one app name and falls back to a second name.
 * It then edits the "HubWinUi" entry in the host's client dictionary in place. The work is
 * synchronous and wrapped in completed tasks, and the result is true only when that entry was
 * found and updated.
 */
using VELVEREN.Win32.Utilities;
using EvviNo.Hub.Win32Agent;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Samples;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Provider;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using FileInfo = EvviNo.Hub.Sdk.ClientPlatform.Api.FileInfo;
using EvviNo.Hub.Win32Agent.Common.Util;
using Microsoft.Extensions.Logging;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers
{
    /// <summary>
    /// Handler which updates Hub Wins settings from SecurityInfo received.
    /// </summary>
    public class HubWinUiSettingsHandler : IClientSettingsHandler
    {
        private readonly IHostCommunicationPrerequisites hostCommunicationPrerequisites;
        private readonly IHostCommunicationHandler hostCommunicationHandler;
        private readonly ILogger<HubWinUiSettingsHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubWinUiSettingsHandler"/> class.
        /// </summary>
        /// <param name="hostCommunicationPrerequisites"></param>
        /// <param name="hostCommunicationHandler"></param>
        /// <param name="logger"></param>
        public HubWinUiSettingsHandler(IHostCommunicationPrerequisites hostCommunicationPrerequisites,
                IHostCommunicationHandler hostCommunicationHandler,
                ILogger<HubWinUiSettingsHandler> logger)
        {
            Enforce.NotNull(hostCommunicationPrerequisites, nameof(hostCommunicationPrerequisites));
            Enforce.NotNull(hostCommunicationHandler, nameof(hostCommunicationHandler));
            Enforce.NotNull(logger, nameof(logger));
            this.hostCommunicationPrerequisites = hostCommunicationPrerequisites;
            this.hostCommunicationHandler = hostCommunicationHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Updates Hub Win Ui settings from Security info.
        /// </summary>
        /// <param name="settingsResponse">Client settings response.</param>
        /// <param name="clientProcessId">Client process id.</param>
        /// <returns>Boolean status indicating success or failure.</returns>
        public Task<bool> UpdateSettingsAsync(ClientSettingsResponse settingsResponse, uint clientProcessId)
        {
            try
            {
                logger.LogDebug("Updating Hub Win Ui settings.");
                ClientSecurity? newHubProcessSecurityObject = this.hostCommunicationPrerequisites.GetClientSecurity("EvviNo.IntelligentHub.App.WinUI");
                // The fallback name is also tried when a security object exists but has no
                // RemoteAssemblyInfo, because that field is what gets copied below.
                if (newHubProcessSecurityObject?.RemoteAssemblyInfo == null)
                {
                    newHubProcessSecurityObject = this.hostCommunicationPrerequisites.GetClientSecurity("EvteTo.IntelligentHub.App.WinUI");
                }

                if (newHubProcessSecurityObject?.RemoteAssemblyInfo != null)
                {
                    // The null-conditional chain yields a nullable bool. Comparing it with true
                    // makes a missing host, settings, client map or key count as not found.
                    if (this.hostCommunicationHandler.Host?.Settings?.Clients?.TryGetValue("HubWinUi", out var clientInfo) == true)
                    {
                        if (clientInfo != null)
                        {
                            // The entry object taken from the dictionary is modified directly, so
                            // the change lands in the host settings without reassigning the key.
                            clientInfo.DisableAdmin = true;
                            // A new FileInfo carries only Name and Path, so the entry does not
                            // hold the same instance as the security object.
                            clientInfo.RemoteAssemblyInfo = new FileInfo()
                            {
                                Name = newHubProcessSecurityObject.RemoteAssemblyInfo.Name,
                                Path = newHubProcessSecurityObject.RemoteAssemblyInfo.Path,
                            };
                            this.logger.LogInformation("Hub Win Ui settings set.");
                            return Task.FromResult(true);
                        }
                    }
                }

                logger.LogDebug("Client security was null.");
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into a false result rather than a faulted task.
                this.logger.LogError(ex, "Exception attempting to update settings.");
            }

            return Task.FromResult(false);
        }
    }
}
