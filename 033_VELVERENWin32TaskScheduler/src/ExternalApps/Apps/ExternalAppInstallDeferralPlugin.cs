/*
 * Routes a user's response to an app deferral notification back to the installer that raised it.
 * OnStartup stores the client and registers HandleAppExecDeferralNotificationResponseAsync for the
 * "AppExecDeferralNotificationResponse" message. From then on, each incoming response is matched
 * against the injected installers by operation id, and the first installer with an equal
 * OperationId handles it. A default response is logged as an error, and a response that matches no
 * installer is dropped without any log beyond the debug lines.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.Notification;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps
{
    /// <inheritdoc />
    public class ExternalAppInstallDeferralPlugin : IWin32Agent
    {
        private readonly ILogger<ExternalAppInstallDeferralPlugin> logger;

        /// <summary>
        /// Searched in enumeration order on every response; null entries are logged and skipped
        /// rather than failing the dispatch.
        /// </summary>
        private readonly IEnumerable<BaseExternalAppInstaller> installers;

        /// <inheritdoc />
        public string Name => nameof(ExternalAppInstallDeferralPlugin);

        /// <inheritdoc />
        public IClient Client { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalAppInstallDeferralPlugin"/> class.
        /// </summary>
        /// <param name="installers">External App Installer.</param>
        /// <param name="logger">Logger.</param>
        public ExternalAppInstallDeferralPlugin(IEnumerable<BaseExternalAppInstaller> installers, ILogger<ExternalAppInstallDeferralPlugin> logger)
        {
            Enforce.NotNull(installers, nameof(installers));
            Enforce.NotNull(logger, nameof(logger));

            this.installers = installers;
            this.logger = logger;
        }

        /// <inheritdoc />
        public Task OnStartup(IClient client)
        {
            this.logger.LogDebug($"{nameof(ExternalAppInstallDeferralPlugin)} OnStarup().");
            this.Client = client;
            // The registration task is returned, so the caller can await the handler being
            // registered before responses are expected.
            return client.RegisterEventHandlerAsync<AppDeferralNotificationResponse>(
                this,
                "AppExecDeferralNotificationResponse",
                this.HandleAppExecDeferralNotificationResponseAsync);
        }

        /// <summary>
        /// Handle notification interactions from the user.
        /// </summary>
        /// <param name="messageId">The id of the message received.</param>
        /// <param name="nameMask">The name mask of the message handler.</param>
        /// <param name="notificationResponse">AppExecNotificationResponse.</param>
        /// <returns>Task.</returns>
        public async Task HandleAppExecDeferralNotificationResponseAsync(
            string messageId,
            string nameMask,
            AppDeferralNotificationResponse notificationResponse)
        {
            // A response equal to default is rejected here, since its OperationId is read further
            // down.
            if (notificationResponse == default)
            {
                this.logger.LogError("Invalid notification response received.");
                return;
            }

            this.logger.LogDebug("Handle notification response with {messageId} - {nameMask} - {notificationResponse}", messageId, nameMask, notificationResponse);

            foreach (var installer in this.installers)
            {
                if (installer == null)
                {
                    this.logger.LogError("Found invalid external app installer. Skip it.");
                    continue;
                }

                this.logger.LogDebug("Checking external app installer {Name}", installer.GetType().Name);
                // Plain string equality, so an id only matches if case and format agree exactly;
                // the base class default is a braced GUID such as one from
                // Guid.NewGuid().ToString("B").
                if (notificationResponse.OperationId != installer.OperationId)
                {
                    continue;
                }

                await installer.HandleNotificationResponseAsync(notificationResponse).ConfigureAwait(false);
                // Stop after the first match, so at most one installer handles a response even if
                // two report the same operation id.
                break;
            }
        }
    }
}
