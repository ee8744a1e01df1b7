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
    /// Sends the user's credentials: the identity server's access token and external id when it
    /// authenticated the user, else user name and password.
    /// </summary>
    public class ValidateLoginCredentialsStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly ILogger<ValidateLoginCredentialsStep> logger;

        public ValidateLoginCredentialsStep(IRestClient restClient, ILogger<ValidateLoginCredentialsStep> logger, ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            this.restClient = restClient;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            var stepName = EnrollmentStep.ValidateLoginCredentials.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            try
            {
                var input = await EnrollmentInputHandler.GetEnrollmentInputAsync(EnrollmentStep.ValidateLoginCredentials, ServerStepData).ConfigureAwait(false) as ValidateLoginCredentialsInput;
                var deviceUid = EnrollmentContext.DeviceData.Identifier;
                var request = string.IsNullOrEmpty(input.AccessToken)
                    ? LoginCredentialsRequest.PrepareRequest(deviceUid, ServerStepData.SessionId, input.UserName, input.Password, input.EmailUserName, input.EmailAccount, input.CaptchaValue, input.DeviceModel)
                    : LoginCredentialsRequest.PrepareRequest(deviceUid, ServerStepData.SessionId, input.AccessToken, input.ExternalId, input.GroupId, input.DeviceModel);

                var response = await restClient.PostAsJsonAsync(
                        $"{ServerStepData.ServerUrl}/deviceservices/enrollment/lanvarenenroll.aws/validatelogincredentials",
                        request)
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return await PrepareNextStepAsync(content).ConfigureAwait(false);
                }

                var error = await response.GetFriendlyError().SetLocation(stepName).ConfigureAwait(false);
                logger.LogError("Validate Login Credentials: {Error}", error.ToString());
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
