using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    /// <summary>
    /// This class is a application data handler which implements IHubDataHandler
    /// </summary>
    public class ApplicationDataHandler : IHubDataHandler<ApplicationData>
    {
        /// <summary>
        /// This is an implicit constructor having logger, messenger instances
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="messenger"></param>
        public ApplicationDataHandler(ILogger<ApplicationDataHandler> logger, IMessenger messenger)
        {
            this.logger = logger;
            Messenger = messenger;
        }

        /// <summary>
        /// This is an logger instance
        /// </summary>
        private ILogger<ApplicationDataHandler> logger { get; }

        /// <summary>
        /// This is an messenger instance
        /// </summary>
        private IMessenger Messenger { get; }

        /// <summary>
        /// This is data change handler which reads application data
        /// </summary>
        /// <param name="messageid"></param>
        /// <param name="cacheName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public Task HandleDataChangeAsync(string messageid, string cacheName, ApplicationData data)
        {
            try
            {
                // Data without a ProductCode cannot be tied to an app and is ignored.
                if (data == null || string.IsNullOrEmpty(data.ProductCode))
                {
                    return Task.CompletedTask;
                }

                logger.LogInformation("App Data: {ApplicationData}", data);
                // The status is derived from the app data alone; an Unknown result is logged but
                // never published.
                var applicationInstallationStatus = data.GetApplicationInstallationStatus();
                logger.LogInformation("{ApplicationInstallationStatus}", applicationInstallationStatus.ToString());

                if (applicationInstallationStatus.Status != ApplicationInstallStatus.Unknown)
                {
                    // SequenceId is copied from the incoming data so that subscribers can order
                    // status updates.
                    applicationInstallationStatus.SequenceId = data.SequenceId;
                    Messenger.Send(new ApplicationStatusCommunicationEvent(applicationInstallationStatus));
                }

            }
            catch (Exception ex)
            {
                logger.LogError(ex, "HandleDataChangeAsync");
            }
            // Exceptions are logged and never reach the caller, so the returned task always
            // completes successfully.
            return Task.CompletedTask;
        }
    }
}
