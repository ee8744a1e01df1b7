/*
 * Carries out the EULA step of enrollment. If the input says the EULA was accepted, it posts the
 * device identifier, session id and the EULA id from the previous server response to the
 * EULA-validation endpoint. A decline, signalled either by the input flag or by a
 * UserCanceledException, sends nothing. Instead it logs a user-canceled error and builds a local
 * success response whose next step is ValidateGroupIdentifier. MoveToGroupIdentifierStepAsync
 * feeds that response to PrepareNextStepAsync as if the server had sent it. Other failures become
 * a failed Result wrapped with the step name.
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
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using EvviNo.Hub.Win32Agent.Common.Error.CustomException;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    public class ValidateEulaAcceptanceStep : EnrollmentStepHandler
    {
        /// <summary>
        /// This template is shared by the non-success branch and the general catch, so both log
        /// under the same message.
        /// </summary>
        private const string ErrorMessage = "Validate Eula Acceptance Step Error Response:{Response}";
        private readonly IRestClient restClient;
        private readonly ILogger<ValidateEulaAcceptanceStep> logger;

        public ValidateEulaAcceptanceStep(IRestClient restClient, ISerializer serializer, ILogger<ValidateEulaAcceptanceStep> logger,
            IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager) : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            this.restClient = restClient;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            var stepName = EnrollmentStep.ValidateEulaAcceptance.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            try
            {
                // The request reads the EULA id from ServerResponse.NextStep, so the response must
                // be present. If this check throws, the general catch handles it.
                Enforce.NotNull(ServerStepData.ServerResponse, nameof(ServerStepData.ServerResponse));
                // Get input from the server response.
                var eulaInput = await EnrollmentInputHandler
                    .GetEnrollmentInputAsync(EnrollmentStep.ValidateEulaAcceptance, ServerStepData)
                    .ConfigureAwait(false) as ValidateEulaAcceptanceInput;
                // A declined EULA skips the server call. The error object is only logged, not
                // returned, and the flow continues at the group identifier step.
                if (!eulaInput.IsEulaAccepted)
                {
                    var eulaError = HubErrorResponse.Create(ErrorCode.UserCanceled.GetVal(), ErrorCode.UserCanceled.GetFriendlyErrMsg(), stepName);
                    logger.LogError("Eula Error Response:{Response}", eulaError.ToString());
                    return await MoveToGroupIdentifierStepAsync().ConfigureAwait(false);
                }

                // Prepare request
                var request = EulaRequest.PrepareRequest(EnrollmentContext.DeviceData.Identifier,
                    ServerStepData.SessionId, ServerStepData.ServerResponse.NextStep.EulaId,
                    true);

                // The request above carries acceptance as a literal true, because the declined
                // case has already returned.
                var response = await restClient.PostAsJsonAsync($"{ServerStepData.ServerUrl}/deviceservices/enrollment/lanvarenenroll.aws/validateeulaacceptance",
                request, authenticationLevel: AuthenticationLevel.One).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var serverResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return await PrepareNextStepAsync(serverResponse).ConfigureAwait(false);
                }
                else
                {
                    // GetFriendlyError builds the error from the failed response, and SetLocation
                    // stamps it with the step name before it is returned.
                    var error = await response.GetFriendlyError().SetLocation(stepName).ConfigureAwait(false);
                    logger.LogError(ErrorMessage, error.ToString());
                    return Result.Fail(error);
                }
            }
            catch (UserCanceledException) {
                // This handler must come before catch (Exception), since C# rejects a specific
                // catch placed after a general one. It treats a cancel exactly like a declined
                // EULA. An exception thrown by the awaited call here is not caught by the sibling
                // catch, but finally still runs.
                var eulaError = HubErrorResponse.Create(ErrorCode.UserCanceled.GetVal(), ErrorCode.UserCanceled.GetFriendlyErrMsg(), stepName);
                logger.LogError("Eula Error Response:{Response}", eulaError.ToString());
                return await MoveToGroupIdentifierStepAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Wrap turns any other exception into an error tagged with the step name. It is
                // logged together with the exception and returned directly.
                var error = HubErrorResponse.Wrap(ex, stepName);
                logger.LogError(ex, ErrorMessage, error.ToString());
                return Result.Fail(error);
            }
            finally
            {
                logger.LogInformation("{stepName}: ENDED Executing", stepName);
            }
        }

        /// <summary>
        /// The response has an empty header, Success status and ValidateGroupIdentifier as its next
        /// step. It is serialized with the base Serializer and passed to PrepareNextStepAsync, the
        /// same entry point used for real server replies. The task is returned without awaiting,
        /// and callers await it.
        /// </summary>
        private Task<Result> MoveToGroupIdentifierStepAsync()
        {
            var nextEnrollmentResponse = new EnrollmentResponse()
            {
                Header = new EnrollmentHeader(),
                Status = new EnrollmentStatus()
                {
                    Code = ResponseModels.EnrollmentStepStatus.Success
                },
                NextStep = new EnrollmentNextStep()
                {
                    Type = EnrollmentStep.ValidateGroupIdentifier
                }
            };
            return PrepareNextStepAsync(Serializer.Serialize(nextEnrollmentResponse));
        }
    }
}
