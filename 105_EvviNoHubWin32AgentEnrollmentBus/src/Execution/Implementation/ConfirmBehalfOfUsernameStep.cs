/*
 * Runs the confirm-on-behalf-of-username enrollment step. It reads the staged user input gathered
 * for this step and posts it, with the device identifier and session id, to the server's
 * confirmonbehalfofusername endpoint. A successful response body goes to the inherited
 * PrepareNextStepAsync. A non-success status and any thrown exception both end as a failed Result
 * tagged with the step name, so Execute does not throw to its caller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using Microsoft.Extensions.Logging;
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
    public class ConfirmBehalfOfUsernameStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly ILogger<ConfirmBehalfOfUsernameStep> logger;

        public ConfirmBehalfOfUsernameStep(
            IRestClient restClient,
            ILogger<ConfirmBehalfOfUsernameStep> logger,
            ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory,
            IEnrollmentStatusManager enrollmentStatusManager) : base(logger, serializer, enrollmentStepFactory,
            enrollmentStatusManager)
        {
            // A null dependency fails at construction instead of surfacing later inside Execute.
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(logger, nameof(logger));
            this.restClient = restClient;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            // The step name is computed once and reused for the start and end log lines and as the
            // error location on both failure paths.
            var confirmBehalfOfUsernameStep = EnrollmentStep.ConfirmOnBehalfOfUsername.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", confirmBehalfOfUsernameStep);
            try
            {
                // The as cast yields null if the input is not a StagedUserInput, so reading its
                // members on the next line throws and the catch turns that into a failed Result.
                var stagedUserInput = await EnrollmentInputHandler.GetEnrollmentInputAsync(EnrollmentStep.ConfirmOnBehalfOfUsername, ServerStepData).ConfigureAwait(false) as StagedUserInput;               
                var requestObject = StagedUserRequest.PrepareRequest(EnrollmentContext.DeviceData.Identifier, ServerStepData.SessionId, stagedUserInput.StageUserName, stagedUserInput.DeviceModel);               
                var response = await restClient.PostAsJsonAsync(
                        $"{ServerStepData.ServerUrl}/deviceservices/enrollment/lanvarenenroll.aws/confirmonbehalfofusername",
                        requestObject)
                    .ConfigureAwait(false);
                 // Only a 2xx status reads the body, which is not parsed here but handed whole to
                 // PrepareNextStepAsync.
                 if (response.IsSuccessStatusCode)
                 {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return await PrepareNextStepAsync(content).ConfigureAwait(false);                  
                 }
                 var error = await response.GetFriendlyError().SetLocation(confirmBehalfOfUsernameStep).ConfigureAwait(false);
                 logger.LogError("Error executing step: {error}", error.ToString());
                 return Result.Fail(error);   
            }
            catch (Exception ex)
            {
                var error = HubErrorResponse.Wrap(ex, confirmBehalfOfUsernameStep);
                logger.LogError(ex, "Exception executing step: {error}", error.ToString());
                return Result.Fail(error);
            }
            finally
            {
                // This runs on every exit, including the early returns and the catch path, so each
                // STARTED line is paired with an ENDED line.
                logger.LogInformation("{stepName}: ENDED Executing", confirmBehalfOfUsernameStep);
            }
        }
    }
}
