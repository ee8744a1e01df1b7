/*
 * Asks the reassignment UI for the group identifier and wraps the answer in a Result. It builds a
 * group-and-user-data request that is flagged as a device reassignment, sends it through the UI
 * handler and waits for the reply. A null reply becomes a failed result holding an empty string.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.Builder;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation
{

    /// <summary>
    /// Get Group Identifier from Input UI.
    /// </summary>
    public class GetGroupIdentifier : IGetGroupIdentifier
    {
        private readonly IEnrollmentRequestBuilder enrollmentRequestBuilder;

        private readonly IHandleReassignmentUi reassignmentUiHandler;
        private readonly ILogger<GetGroupIdentifier> logger;

        public GetGroupIdentifier(IEnrollmentRequestBuilder enrollmentRequestBuilder, IHandleReassignmentUi reassignmentUiHandler, ILogger<GetGroupIdentifier> logger)
        {
            this.enrollmentRequestBuilder = enrollmentRequestBuilder;
            this.reassignmentUiHandler = reassignmentUiHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Attempts to obtain the group identifier for device reassignment asynchronously.
        /// </summary>
        /// <returns>A result object containing the group identifier if successful, or an empty string if failed.</returns>
        public async Task<Result<string>> FetchAsync()
        {
            // The IsDeviceReassignment field is set to the string "True" (bool.TrueString), which
            // marks this group-and-user-data request as part of a reassignment.
            var inputRequirement = enrollmentRequestBuilder.WithStep(EnrollmentStep.GrpAndUsrData)
                                                           .WithFieldKvp(EnrollmentField.IsDeviceReassignment, bool.TrueString)
                                                           .Build();

            // Waits for the UI handler to return the user's inputs; a null response is the only
            // failure this method detects.
            var enrollmentResponse = await reassignmentUiHandler.GetUserInputsForReassignmentAsync(inputRequirement).ConfigureAwait(false);

            if (enrollmentResponse == null)
            {
                logger.LogError("Failed to fetch Group Identifier.");
                return Result.Fail(string.Empty);
            }

            // Once the response is non-null, whatever GetDataFromResponse returns for
            // GroupIdentifier goes into a successful result, and this method does not check it for
            // empty.
            return Result.Ok(enrollmentResponse.GetDataFromResponse(EnrollmentField.GroupIdentifier));
        }
    }
}
