using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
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
    /// <summary>
    /// Sends the user a staging user enrolls the device on behalf of.
    /// </summary>
    public class ValidateOnBehalfOfUsernameStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly ILogger<ValidateOnBehalfOfUsernameStep> logger;

        public ValidateOnBehalfOfUsernameStep(IRestClient restClient, ILogger<ValidateOnBehalfOfUsernameStep> logger, ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            this.restClient = restClient;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            var stepName = EnrollmentStep.ValidateOnBehalfOfUsername.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            try
            {
                var stagedUserInput = await EnrollmentInputHandler.GetEnrollmentInputAsync(EnrollmentStep.ValidateOnBehalfOfUsername, ServerStepData).ConfigureAwait(false) as StagedUserInput;
                var requestObject = StagedUserRequest.PrepareRequest(EnrollmentContext.DeviceData.Identifier, ServerStepData.SessionId, stagedUserInput.StageUserName, stagedUserInput.DeviceModel);
                var response = await restClient.PostAsJsonAsync(
                        $"{ServerStepData.ServerUrl}/deviceservices/enrollment/lanvarenenroll.aws/validateonbehalfofusername",
                        requestObject)
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return await PrepareNextStepAsync(content).ConfigureAwait(false);
                }

                var error = await response.GetFriendlyError().SetLocation(stepName).ConfigureAwait(false);
                logger.LogError("Validate On Behalf Of Username: {Error}", error.ToString());
                return Result.Fail(error);
            }
            catch (Exception ex)
            {
                return LogErrorInformation(stepName, ex);
            }
            finally
            {
                logger.LogInformation("{stepName}: ENDED Executing", stepName);
            }
        }
    }
}
