using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation
{
    /// <summary>
    /// Handles acceptance of End User License Agreement (EULA) during reassignment process.
    /// Responsible for displaying the EULA content to the user and processing their response.
    /// </summary>
    public class GetEulaAcceptance : IGetEulaAcceptance
    {
        /// <summary>
        /// UI handler for managing EULA display and user interaction.
        /// </summary>
        private readonly IHandleReassignmentUi uiHandler;

        /// <summary>
        /// Logger instance for structured logging of EULA acceptance operations.
        /// </summary>
        private readonly ILogger<GetEulaAcceptance> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetEulaAcceptance"/> class.
        /// </summary>
        /// <param name="uiHandler">
        /// Handler for UI operations related to reassignment workflow.
        /// </param>
        /// <param name="logger">
        /// Logger for recording EULA operations and results.
        /// </param>
        public GetEulaAcceptance(IHandleReassignmentUi uiHandler, ILogger<GetEulaAcceptance> logger)
        {
            Enforce.NotNull(uiHandler, nameof(uiHandler));
            Enforce.NotNull(logger, nameof(logger));

            this.uiHandler = uiHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Presents the EULA to the user and captures their acceptance response.
        /// Creates an enrollment request with EULA content and processes the user's response.
        /// </summary>
        /// <param name="eulaId">
        /// The unique identifier for the EULA document being presented.
        /// </param>
        /// <param name="eulaContent">
        /// The complete text content of the EULA to be displayed to the user.
        /// </param>
        /// <param name="token">
        /// Cancellation token to abort the operation if needed (e.g., user cancellation or timeout).
        /// </param>
        /// <returns>
        /// A task that returns <c>true</c> if the user accepted the EULA, or <c>false</c> if
        /// the user declined, an error occurred, or the operation was cancelled.
        /// </returns>
        public async Task<bool> GetAcceptanceAsync(int eulaId, string eulaContent, CancellationToken token)
        {
            bool eulaAccepted = default;
            try
            {
                token.ThrowIfCancellationRequested();
                if (eulaId <= 0 || string.IsNullOrWhiteSpace(eulaContent))
                {
                    logger.LogInformation("Invalid EULA id: {id}, content: {content}", eulaId, eulaContent);
                    return false;
                }

                logger.LogInformation("Attempting to show EULA id: {id} to user", eulaId);

                var enrollmentRequest = new EnrollmentRequest
                {
                    Step = EnrollmentStep.AgreementData
                };

                enrollmentRequest.DataField.Add(new EnrollmentDataField
                {
                    Field = EnrollmentField.EulaContent,
                    FieldValue = eulaContent
                });

                var enrollmentResponse = await uiHandler.GetUserInputsForReassignmentAsync(enrollmentRequest).ConfigureAwait(false);
                token.ThrowIfCancellationRequested();

                if (enrollmentResponse == null)
                {
                    logger.LogError("Unable to get EULA response from user.");
                    return false;
                }

                //Extract Eula acceptance from user response
                var eulaAcceptance = enrollmentResponse.GetDataFromResponse(EnrollmentField.EulaAgreed);
                if (!string.IsNullOrWhiteSpace(eulaAcceptance) && bool.TryParse(eulaAcceptance, out eulaAccepted) && eulaAccepted)
                {
                    logger.LogInformation("user accepted EULA");
                    return true;
                }
                else
                {
                    logger.LogError("EULA was not accepted");
                }

            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to show EULA to user.");
            }
            return false;
        }

    }
}
