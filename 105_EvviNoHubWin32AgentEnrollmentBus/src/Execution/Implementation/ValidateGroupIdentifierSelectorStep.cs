/*
 * Carries out the group-identifier selector step of enrollment. It takes the Lg value from the
 * step input and sends it, with the device identifier and session id, as an LgSelectorRequest to
 * the server's group-selector endpoint. A 2xx reply body is given to PrepareNextStepAsync to
 * produce the result. A failed status returns a failed Result stamped with the step name, and
 * exceptions are passed to LogErrorInformation.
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
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using System.Net.Http;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    public class ValidateGroupIdentifierSelectorStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly ILogger<ValidateGroupIdentifierSelectorStep> logger;

        /// <summary>
        /// The base initializer runs before these checks, so the base gets logger before it is
        /// checked here.
        /// </summary>
        public ValidateGroupIdentifierSelectorStep(IRestClient restClient, ILogger<ValidateGroupIdentifierSelectorStep> logger,
            ISerializer serializer, IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager) : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(logger, nameof(logger));
            this.restClient = restClient;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            var stepName = EnrollmentStep.ValidateGroupIdentifierSelector.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            // A wrong input type makes the `as` cast return null, and reading Lg then throws. That
            // exception, like any other here, is handled by the catch below.
            try
            {
                // Get input from the server response.
                var validateGroupIdentifierSelectorInput = await EnrollmentInputHandler
                    .GetEnrollmentInputAsync(EnrollmentStep.ValidateGroupIdentifierSelector, ServerStepData)
                    .ConfigureAwait(false) as ValidateGroupIdentifierSelectorInput;

                // Prepare request
                var request = LgSelectorRequest.PrepareRequest(EnrollmentContext.DeviceData.Identifier, ServerStepData.SessionId, validateGroupIdentifierSelectorInput.Lg);

                // The request is posted as JSON to a fixed path under ServerUrl, with
                // AuthenticationLevel.One passed to the REST client.
                var response = await restClient.PostAsJsonAsync($"{ServerStepData.ServerUrl}/deviceservices/enrollment/lanvarenenroll.aws/validategroupselector",
                    request, authenticationLevel: AuthenticationLevel.One).ConfigureAwait(false);
                // Only 2xx statuses move to PrepareNextStepAsync, which receives the unparsed body
                // string.
                if (response.IsSuccessStatusCode)
                {
                    var serverResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return await PrepareNextStepAsync(serverResponse).ConfigureAwait(false);
                }
                else
                {
                    // The step name becomes the error's location, and the failure returns without
                    // consulting PrepareNextStepAsync.
                    var error = await response.GetFriendlyError().SetLocation(stepName).ConfigureAwait(false);
                    logger.LogError("Validate Group Identifier Selector: {Error}", error.ToString());
                    return Result.Fail(error);
                }
            }
            catch (Exception ex)
            {
                return LogErrorInformation(stepName, ex);
            }
            finally
            {
                // The ENDED line is logged after every return and every caught exception.
                logger.LogInformation("{stepName}: ENDED Executing", stepName);
            }
        }
    }
}
