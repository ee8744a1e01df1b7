/*
 * Sends the requested lockdown flag to the hub platform as a message and returns the boolean the
 * platform replies with. Any exception while sending is logged under the method name and reported
 * as false. A false result can therefore mean either that the platform answered false or that the
 * call failed.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.Services
{
    public class FocusedEnrollmentLockdownService : IFocusedEnrollmentLockdownService
    {
        private ILogger<FocusedEnrollmentLockdownService> Logger { get; }
        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunication { get; }
        public FocusedEnrollmentLockdownService(
            ILogger<FocusedEnrollmentLockdownService> logger,
            IHubClientPlatformCommunicationOperations hubClientPlatformCommunication)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubClientPlatformCommunication, nameof(hubClientPlatformCommunication));
            Logger = logger;
            this.HubClientPlatformCommunication = hubClientPlatformCommunication;
        }

        public async Task<bool> SetLockdownAsync(bool enableLockdown)
        {
            try
            {
                return await this.HubClientPlatformCommunication.SendMessageAsync<bool, bool>("LORDADEX.Hub.FocusedEnrollmentLockdown", enableLockdown).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, nameof(SetLockdownAsync));
                return false;
            }
        }
    }
}
