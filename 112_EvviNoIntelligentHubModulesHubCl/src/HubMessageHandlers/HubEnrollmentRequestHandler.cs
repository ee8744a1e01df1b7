using System;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    /// <summary>
    /// CHC EnrollmentRequestHandler.
    /// </summary>
    public class HubEnrollmentRequestHandler : IHubMessageHandler
    {
        /// <summary>
        /// The last enrollment step.
        /// </summary>
        internal EnrollmentStep LastEnrollmentStep;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubEnrollmentRequestHandler"/> class.
        /// </summary>
        /// <param name="logger">
        /// The logger.
        /// </param>
        /// <param name="hubMessageQueue">
        /// Hub message queue.
        /// </param>
        /// <param name="experienceManager">
        /// The experience manager.
        /// </param>
        public HubEnrollmentRequestHandler(ILogger<HubEnrollmentRequestHandler> logger, IHubMessageQueue hubMessageQueue, IExperienceManager experienceManager)
        {
            // The experience manager is not checked here; a null one makes Navigate throw and
            // return false, which then logs the step as undefined.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubMessageQueue, nameof(hubMessageQueue));

            this.logger = logger;
            HubMessageQueue = hubMessageQueue;
            ExperienceManager = experienceManager;
        }

        /// <summary>
        /// Gets the experience manager
        /// </summary>
        private IExperienceManager ExperienceManager { get; }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        private ILogger<HubEnrollmentRequestHandler> logger { get; }

        /// <summary>
        /// Gets the hub message queue.
        /// </summary>
        private IHubMessageQueue HubMessageQueue { get; }

        /// <summary>
        /// Navigates to the target view.
        /// </summary>
        /// <param name="step">Enrollment step</param>
        /// <param name="requestId">Request Id</param>
        /// <returns>True if the navigation was successful</returns>
        private bool Navigate(EnrollmentStep step, string requestId)
        {
            // Any failure while resolving or navigating is reported as false rather than thrown,
            // so the caller logs a warning and keeps the last step unchanged.
            try
            {
                var experienceName = ExperienceManager.GetExperienceName(step.ToString());
                if (string.IsNullOrEmpty(experienceName))
                {
                    // A step with no mapped experience is treated as not navigable.
                    return false;
                }
                var viewModelName = ExperienceManager.GetViewModelName(experienceName);
                var navigationParameters = new NavigationParameters();
                navigationParameters.Add("REQUEST_ID", requestId);
                // A missing view model name is passed as an empty string so the parameter is
                // always present.
                navigationParameters.Add("VIEWMODEL_NAME", viewModelName ?? string.Empty);

                // The third argument is passed as false; its meaning is defined by
                // IExperienceManager.
                ExperienceManager.Navigate(experienceName, navigationParameters, false);
                return true;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Navigation failed for the step {step}", step);
                return false;
            }
        }

        /// <summary>
        /// Handles the message.
        /// </summary>
        /// <param name="hubMessage">
        /// The message.
        /// </param>
        public void HandleMessage(HubMessage hubMessage)
        {
            try
            {
                if (hubMessage.TryGetRequest(out EnrollmentRequest enrollmentRequest))
                {
                    logger.LogInformation(" Received EnrollmentRequest {id}, {request}", hubMessage.Id, enrollmentRequest.ToString());
                    // For a repeated step the queue is asked first to deliver the message to the
                    // view already shown; navigation happens only for a new step or when that
                    // delivery fails. Because || short-circuits, the queue is not asked when the
                    // step has changed.
                    if (LastEnrollmentStep != enrollmentRequest.Step || !HubMessageQueue.SendMessageToView(hubMessage.Id))
                    {
                        if (Navigate(enrollmentRequest.Step, hubMessage.Id))
                        {
                            // The step is recorded only after a successful navigation, so a failed
                            // step is retried on its next request.
                            LastEnrollmentStep = enrollmentRequest.Step;
                        }
                        else
                        {
                            logger.LogWarning("Experience not defined for the step {step}", enrollmentRequest.Step);
                        }
                    }
                }
            }
            catch (OperationCanceledException exception)
            {
                logger.LogError(exception, nameof(HandleMessage));
            }
        }
    }
}
