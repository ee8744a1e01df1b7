/*
 * Runs the validate-user-name step. It gets the user name from the input handler and posts it to
 * the server together with the device identifier and session id. On a success status it passes the
 * body to PrepareNextStepAsync, which picks the next handler. A non-success HTTP status becomes a
 * friendly error tagged with this step's name. Any exception becomes a failed Result through
 * LogErrorInformation, and start and end are always logged.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Const;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    public class ValidateUserNameStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly ILogger<ValidateUserNameStep> logger;

        public ValidateUserNameStep(IRestClient restClient, ILogger<ValidateUserNameStep> logger,
            ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(logger, nameof(logger));

            this.restClient = restClient;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            string validateUserNameStep = EnrollmentStep.ValidateUserName.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", validateUserNameStep);
            try
            {
                // Waits for the input handler, which is given the current ServerStepData, to
                // supply the user name to validate.
                var stepInput = await EnrollmentInputHandler.GetEnrollmentInputAsync(EnrollmentStep.ValidateUserName,
                    ServerStepData).ConfigureAwait(false) as ValidateUserNameInput;

                // The identifier comes from the shared context, and the session id was stored by
                // the previous step's PrepareNextStepAsync, so both must be set before this step
                // runs.
                var requestBody = ValidateUserNameRequest.PrepareRequest(EnrollmentContext.DeviceData.Identifier,
                    ServerStepData.SessionId, stepInput.Username);

                // Posts to the validate-user-name path appended to the server URL held in
                // ServerStepData.
                HttpResponseMessage response = await this.restClient.PostAsJsonAsync(ServerStepData.ServerUrl +
                                                                              "/deviceservices/enrollment/lanvarenenroll.aws/validateusername",
                        requestBody)
                    .ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    string stepResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The step's result is PrepareNextStepAsync's result, so a body that cannot be
                    // parsed into a next step still fails the step.
                    return await PrepareNextStepAsync(stepResponse).ConfigureAwait(false);
                }

                // Non-success statuses are turned into a friendly error whose location is this
                // step's name.
                var errorResponse = await response.GetFriendlyError()
                    .SetLocation(validateUserNameStep)
                    .ConfigureAwait(false);

                this.logger.LogError("Validate UserName: {Error}", errorResponse.ToString());
                return Result.Fail(errorResponse);
            }
            catch (Exception ex)
            {
                return LogErrorInformation(validateUserNameStep, ex);
            }
            finally
            {
                logger.LogInformation("{stepName}: ENDED Executing", validateUserNameStep);
            }
        }
    }
}
