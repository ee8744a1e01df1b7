/*
 * Carries out the device-details step of enrollment. It takes the owner id, asset tag and device
 * model from the step input and combines them with the device identifier and session id into a
 * DeviceDetailsRequest. That request is posted to the server's device-details validation endpoint.
 * A successful reply is passed as text to PrepareNextStepAsync, and its result becomes this step's
 * result. A failed status yields a failed Result carrying the step name, and exceptions are handed
 * to LogErrorInformation.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels;
using EvviNo.Hub.Win32Agent.Common.Error;
using System.Net.Http;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    public class ValidateDeviceDetailsStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly ILogger<ValidateDeviceDetailsStep> logger;

        /// <summary>
        /// The base constructor runs first and receives logger before these null checks execute.
        /// </summary>
        public ValidateDeviceDetailsStep(IRestClient restClient, ILogger<ValidateDeviceDetailsStep> logger,
            ISerializer serializer, IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager) : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(logger, nameof(logger));
            this.restClient = restClient;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            var stepName = EnrollmentStep.ValidateDeviceDetails.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            // Any exception in this block ends in the catch below. That includes a null input from
            // the `as` cast, which throws on first member access.
            try
            {
                // Get input from the server response.
                var validateDeviceDetailsInput = await EnrollmentInputHandler
                    .GetEnrollmentInputAsync(EnrollmentStep.ValidateDeviceDetails, ServerStepData)
                    .ConfigureAwait(false) as ValidateDeviceDetailsInput;

                // Prepare request
                var request = DeviceDetailsRequest.PrepareRequest(EnrollmentContext.DeviceData.Identifier,
                    ServerStepData.SessionId, validateDeviceDetailsInput.OwnerId, validateDeviceDetailsInput.AssetTag, validateDeviceDetailsInput.DeviceModel);

                // The endpoint path is fixed and appended to ServerUrl from the same step data
                // that supplies the session id.
                var response = await restClient.PostAsJsonAsync($"{ServerStepData.ServerUrl}/deviceservices/enrollment/lanvarenenroll.aws/validatedevicedetails",
                request, authenticationLevel: AuthenticationLevel.One).ConfigureAwait(false);
                // Only 2xx statuses advance the flow. The raw body is handed on unparsed.
                if (response.IsSuccessStatusCode)
                {
                    var serverResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return await PrepareNextStepAsync(serverResponse).ConfigureAwait(false);
                }
                else
                {
                    // The error gets the step name as its location before it is logged and
                    // returned as a failed Result.
                    var error = await response.GetFriendlyError().SetLocation(stepName).ConfigureAwait(false);
                    logger.LogError("Validate Device Details: {Error}", error.ToString());
                    return Result.Fail(error);
                }
            }
            catch (Exception ex)
            {
                return LogErrorInformation(stepName, ex);
            }
            finally
            {
                // Because this sits in finally, the ENDED line is logged after returns from both
                // the try and the catch.
                logger.LogInformation("{stepName}: ENDED Executing", stepName);
            }
        }
    }
}
