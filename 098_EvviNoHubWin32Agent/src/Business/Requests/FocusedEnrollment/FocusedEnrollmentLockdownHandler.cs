/*
 * Handles the hub's lockdown message by validating a nullable boolean in its content and passing
 * it to the lockdown service, which turns lockdown on or off. OnStartup stores the client and
 * registers HandleHubMessageAsync for that message type. The service's boolean result decides
 * whether the reply is OK or BadRequest, and the same boolean is sent back as content.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.FocusedEnrollment;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.Business.Extensions;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.Business.Requests.FocusedEnrollment
{
    /// <summary>
    /// Handles requests related to configuring lockdown mode on Windows Apps.
    /// </summary>
    public class FocusedEnrollmentLockdownHandler : IWin32Agent
    {
        private readonly IFocusedEnrollmentLockdownService lockdownService;
        private readonly ILogger<FocusedEnrollmentLockdownHandler> logger;

        public FocusedEnrollmentLockdownHandler(
            IFocusedEnrollmentLockdownService lockdownService, ILogger<FocusedEnrollmentLockdownHandler> logger)
        {
            this.lockdownService = lockdownService;
            this.logger = logger;
        }

        public string Name => nameof(FocusedEnrollmentLockdownHandler);

        public IClient Client { get; private set; }

        public Task OnStartup(IClient client)
        {
            Client = client;
            return client.RegisterRequestHandlerAsync(this, "LORDADEX.Hub.FocusedEnrollmentLockdown", HandleHubMessageAsync,
                NotifyType.MESSAGE);
        }

        public async Task<HubResponse> HandleHubMessageAsync(HubMessage hubMessage)
        {
            // Starts false, so an exception thrown while reading content or by the service is
            // reported as BadRequest with false content.
            var result = false;
            try
            {
                // Validate payload before attempting lockdown. Missing or malformed content
                // would be implicitly converted to false, which would disable lockdown.
                if (!hubMessage.TryGetContent<bool?>(out var enableLockdown) || enableLockdown == null)
                {
                    logger.LogWarning(
                        "[PEO Lockdown] Rejecting lockdown request with missing or invalid payload, Id: {Id}",
                        hubMessage?.Id);
                    // Returned straight away, so the service is not called for a missing or
                    // invalid value.
                    return new HubResponse { Status = MessageStatus.BadRequest, Content = false.ToHubData() };
                }

                logger.LogInformation(
                    "[PEO Lockdown] Received lockdown request, Id: {Id}, EnableLockdown: {EnableLockdown}",
                    hubMessage?.Id, enableLockdown.Value);

                // A valid false value asks the service to disable lockdown. If the service returns
                // false, the reply is BadRequest even though the request itself was well formed.
                result = await lockdownService.SetLockdownAsync(enableLockdown.Value).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "[PEO Lockdown] Failed to handle lockdown request, Id: {Id}", hubMessage?.Id);
            }

            return new HubResponse { Status = result ? MessageStatus.OK : MessageStatus.BadRequest, Content = result.ToHubData() };
        }
    }
}
