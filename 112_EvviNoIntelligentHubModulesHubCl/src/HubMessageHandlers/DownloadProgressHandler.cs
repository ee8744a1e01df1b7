using System;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    /// <summary>
    /// Represents download progress notification from app delivery service
    /// </summary>
    public class DownloadProgressHandler : IHubMessageHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadProgressHandler" />class.
        /// </summary>
        /// <param name="logger">The hub logger.</param>
        /// <param name="messanger">Message broker service</param>
        /// <param name="applicationHelperService">provides application helper function from applicaiton data</param>
        /// <param name="deploymentOperationService">provides deploymentoperation data</param>
        public DownloadProgressHandler(ILogger<DownloadProgressHandler> logger, IMessenger messanger, IApplicationHelperService applicationHelperService, IHubDataService<DeploymentOperation> deploymentOperationService)
        {
            this.logger = logger;
            Messenger = messanger;
            this.applicationHelperService = applicationHelperService;
            DeploymentOperationService = deploymentOperationService;
        }

        /// <summary>
        /// Gets the logger implementation from the hub host eg CHCM/CHEM/CHDM
        /// </summary>
        private ILogger<DownloadProgressHandler> logger { get; }

        /// <summary>
        /// Gets message broker service for communication between view models
        /// </summary>
        private IMessenger Messenger { get; }

        /// <summary>
        /// Gets interface for application helper service
        /// </summary>
        private IApplicationHelperService applicationHelperService { get; }

        /// <summary>
        /// Gets interface for deployment operation service
        /// </summary>
        private IHubDataService<DeploymentOperation> DeploymentOperationService { get; }

        #region public methods

        /// <summary>
        /// Handles message from Hub
        /// </summary>
        /// <param name="hubMessage">Download progress message</param>
        public async void HandleMessage(HubMessage hubMessage)
        {
            try
            {
                // Messages whose payload is not a DownloadProgress are ignored without logging.
                if (hubMessage.TryGetRequest(out DownloadProgress downloadProgress))
                {
                    logger.LogInformation("Received DownloadProgress {Id}, {DownloadProgress}", hubMessage.Id, downloadProgress.ToString());
                    // communication with app delivery service occurs even for staged downloads and this code is executed,
                    // these fields are invalid for staged downloads, till validation occurs.
                    if (string.IsNullOrEmpty(downloadProgress.OperationId) || string.IsNullOrEmpty(downloadProgress.ProductCode) || downloadProgress.BytesTotal <= 0 || downloadProgress.BytesTransferred <= 0)
                    {
                        // Progress with no operation id or product code, or with zero or negative
                        // byte counts, is dropped, so the interface never sees a 0 of 0 update.
                        return;
                    }

                    // ConfigureAwait(false) means the rest of this handler may run off the UI
                    // thread; subscribers to the event must not assume the UI thread.
                    var application = await applicationHelperService.GetUserOrSystemApplicationAsync(downloadProgress.ProductCode).ConfigureAwait(false);
                    if (application == null)
                    {
                        // Progress for a product with no matching user or system application is
                        // silently dropped.
                        return;
                    }
                    // Staged applications need their deployment operation to work out status;
                    // every other stage is computed from the progress alone.
                    ApplicationInstallationStatus applicationInstallationStatus;
                    // Non-staging flow and staging iteration 2 flow
                    if (application.Stage != DeploymentStage.Staged)
                    {
                        applicationInstallationStatus = application.GetApplicationInstallationStatus(downloadProgress);
                    }
                    else
                    {
                        // staging iter 3
                        var deploymentOperation = await DeploymentOperationService.Get(downloadProgress.OperationId).ConfigureAwait(false);
                        if (deploymentOperation == null)
                        {
                            // A staged application whose operation record is not found yet sends
                            // no update.
                            return;
                        }
                        applicationInstallationStatus = application.GetApplicationInstallationStatus(deploymentOperation, downloadProgress);
                    }

                    if (applicationInstallationStatus.Status == ApplicationInstallStatus.Unknown)
                    {
                        // An Unknown status is never forwarded, so subscribers only see statuses
                        // they can show.
                        return;
                    }

                    // The sequence id is copied across so receivers can order or discard
                    // out-of-order updates.
                    applicationInstallationStatus.SequenceId = downloadProgress.SequenceId;
                    Messenger.Send(new ApplicationStatusCommunicationEvent(applicationInstallationStatus));
                }
            }
            catch (Exception exception)
            {
                // HandleMessage is async void, so this catch is the only place an exception can be
                // observed; one escaping it would reach the synchronization context instead of the
                // caller.
                logger.LogError(exception, nameof(HandleMessage));
            }
        }

        #endregion
    }
}
