/*
 * Fetches the post-enrollment settings by sending a request through the hub client platform
 * communication operations and returns the typed result. Any exception is logged and turned into a
 * null return. Callers must therefore handle null.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.Services
{
    /// <summary>
    /// This is PostEnrollmentSettingsService
    /// </summary>
    public class PostEnrollmentSettingsService : IPostEnrollmentSettingsService
    {
        /// <summary>
        /// This is PostEnrollmentSettingsService constructor
        /// </summary>
        /// <param name="logger">This is logger</param>
        /// <param name="hubClientPlatformCommunication">This is hubClientPlatformCommunication</param>
        public PostEnrollmentSettingsService(ILogger<PostEnrollmentSettingsService> logger, IHubClientPlatformCommunicationOperations hubClientPlatformCommunication)
        {
            // Both dependencies are checked before they are stored, so construction fails at once
            // when either is missing.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubClientPlatformCommunication, nameof(hubClientPlatformCommunication));

            Logger = logger;
            HubClientPlatformCommunication = hubClientPlatformCommunication;
        }

        /// <summary>
        /// This is logger instance
        /// </summary>
        private ILogger<PostEnrollmentSettingsService> Logger { get; }

        /// <summary>
        /// This is hubClientPlatformCommunication
        /// </summary>
        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunication { get; }

        /// <summary>
        /// This method is used to get PostEnrollmentSettings
        /// </summary>
        /// <returns></returns>
        public async Task<PostEnrollmentSettings> GetPostEnrollmentSettings()
        {
            try
            {
                // The request is chosen only by the generic type argument PostEnrollmentSettings.
                // No payload or other argument is sent with it.
                var postEnrollmentSettings = await HubClientPlatformCommunication.SendMessageAsync<PostEnrollmentSettings>().ConfigureAwait(false);

                return postEnrollmentSettings;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "GetPostEnrollmentSettings");
                // A failed call gives the caller null. The exception details are kept only in the
                // log entry above.
                return null;
            }
        }
    }
}
