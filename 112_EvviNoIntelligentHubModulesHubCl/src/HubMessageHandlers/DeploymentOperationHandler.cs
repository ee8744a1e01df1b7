using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    /// <summary>
    /// This class is a deployment operation handler which implements IHubDataHandler
    /// </summary>
    public class DeploymentOperationHandler : IHubDataHandler<DeploymentOperation>
    {
        /// <summary>
        /// This is an implicit constructor having logger, messenger instances
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="messenger"></param>
        /// <param name="applicationHelperService">This is application helper service</param>
        public DeploymentOperationHandler(ILogger<DeploymentOperationHandler> logger, IMessenger messenger, IApplicationHelperService applicationHelperService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(applicationHelperService, nameof(applicationHelperService));

            this.logger = logger;
            Messenger = messenger;
            this.applicationHelperService = applicationHelperService;
        }

        /// <summary>
        /// This is an logger instance
        /// </summary>
        private ILogger<DeploymentOperationHandler> logger { get; }

        /// <summary>
        /// This is an messenger instance
        /// </summary>
        private IMessenger Messenger { get; }

        /// <summary>
        /// This is applicationHelperService instance
        /// </summary>
        private IApplicationHelperService applicationHelperService { get; }

        /// <summary>
        /// This is data change handler reads Deployment operation notification
        /// </summary>
        /// <param name="messageid"></param>
        /// <param name="cacheName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task HandleDataChangeAsync(string messageid, string cacheName, DeploymentOperation data)
        {
            try
            {
                // Without a ProductCode there is no app to look up, so the operation is dropped.
                if (data == null || string.IsNullOrEmpty(data.ProductCode))
                {
                    return;
                }

                // The lookup covers both user and system apps for the product code; a null result
                // means the app is unknown and the operation is ignored.
                ApplicationData applicationData = await applicationHelperService.GetUserOrSystemApplicationAsync(data.ProductCode).ConfigureAwait(false);

                // Only an app whose Stage is DeploymentStage.None is reported from here; an app
                // already in any other stage is skipped.
                if (applicationData is null || applicationData.Stage != DeploymentStage.None)
                {
                    return;
                }

                logger.LogDebug("{ApplicationData}", applicationData.ToString());
                logger.LogDebug("{Data}", data.ToString());

                // Unlike ApplicationDataHandler, the status here combines the stored app data with
                // the incoming operation.
                var applicationInstallationStatus = applicationData.GetApplicationInstallationStatus(data);
                logger.LogInformation("{ApplicationInstallationStatus}", applicationInstallationStatus.ToString());

                // An Unknown status is never published.
                if (applicationInstallationStatus.Status == ApplicationInstallStatus.Unknown)
                {
                    return;
                }

                // The sequence id is taken from the operation, not from the stored app data.
                applicationInstallationStatus.SequenceId = data.SequenceId;
                Messenger.Send(new ApplicationStatusCommunicationEvent(applicationInstallationStatus));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "HandleDataChangeAsync");
            }
        }
    }
}
