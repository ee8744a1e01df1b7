/*
 * Plugin that receives app deferral notification responses from the client and passes each one
 * unchanged to the resource deferral handler. OnStartup must run first: it stores the client and
 * registers HandleExecDeferralNotificationResponse for the AppExecDeferralNotificationResponse
 * event.
 */
using VELVEREN.Win32.Utilities.Notification;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.Business.Events.ResourceExecDeferral;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppExecDeferral
{
    public class AppExecDeferralPlugin : IWin32Agent
    {
        public string Name => "AppExecDeferralPlugin";

        public IClient Client { get; private set; }

        private readonly IResourceExecDeferralHandler resourceExecDeferralHandler;

        private readonly ILogger<AppExecDeferralPlugin> logger;

        public AppExecDeferralPlugin(IResourceExecDeferralHandler resourceExecDeferralHandler, ILogger<AppExecDeferralPlugin> logger)
        {
            this.resourceExecDeferralHandler = resourceExecDeferralHandler;
            this.logger = logger;
        }

        public Task OnStartup(IClient client)
        {
            logger.LogDebug("Resource ExecDeferralPlugin OnStartup().");
            Client = client;
            // The registration task is returned rather than awaited, so a caller awaiting
            // OnStartup also waits for the handler to be registered.
            return client.RegisterEventHandlerAsync<AppDeferralNotificationResponse>(this, "AppExecDeferralNotificationResponse", HandleExecDeferralNotificationResponse);
        }

        /// <summary>
        /// Exceptions from the resource handler are not caught here and reach whatever invoked this
        /// handler.
        /// </summary>
        public async Task HandleExecDeferralNotificationResponse(string messageId, string nameMask, AppDeferralNotificationResponse notificationResponse)
        {
            logger.LogDebug("ExecDeferralPlugin HandleExecDeferralNotificationResponse(). {MessageId} - {NameMask} - {NotificationResponse}", messageId, nameMask, notificationResponse);
            await resourceExecDeferralHandler.HandleExecDeferralNotificationResponse(messageId, nameMask, notificationResponse).ConfigureAwait(false);
        }
    }
}
