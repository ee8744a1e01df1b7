using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities.DeviceCapability;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    /// <summary>
    /// First step on the server: sends the group identifier (from the Hub's server details page, or the
    /// stored silent enrollment settings) and takes the server's next step. Choosing the image setup
    /// ends this enrollment run; the image enrollment starts from it.
    /// </summary>
    public class ValidateGroupIdentifierStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly IDeviceCapabilityHelper deviceCapabilityHelper;
        private readonly ILogger<ValidateGroupIdentifierStep> logger;

        public ValidateGroupIdentifierStep(IRestClient restClient, IDeviceCapabilityHelper deviceCapabilityHelper, ILogger<ValidateGroupIdentifierStep> logger,
            ISerializer serializer, IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(deviceCapabilityHelper, nameof(deviceCapabilityHelper));
            this.restClient = restClient;
            this.deviceCapabilityHelper = deviceCapabilityHelper;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            var stepName = EnrollmentStep.ValidateGroupIdentifier.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            try
            {
                var input = await EnrollmentInputHandler.GetEnrollmentInputAsync(EnrollmentStep.ValidateGroupIdentifier, ServerStepData).ConfigureAwait(false) as ValidateGroupIdentifierInput;
                if (input.IsImageModeSelected)
                {
                    logger.LogInformation("Image setup selected; enrollment continues in image mode.");
                    IsLastStep = true;
                    NextStepHandler = this;
                    return Result.Ok();
                }

                if (!string.IsNullOrWhiteSpace(input.ServerName))
                {
                    ServerStepData = new ServerStepData { ServerUrl = UrlHelper.GetBaseUrl(input.ServerName, true).TrimEnd('/') };
                }

                if (string.IsNullOrEmpty(ServerStepData?.ServerUrl))
                {
                    var missingServer = HubErrorResponse.Create(ErrorCode.ENROLLMENT_FAILED.GetVal(), ErrorCode.ENROLLMENT_FAILED.GetFriendlyErrMsg(), stepName, "Server name not provided");
                    logger.LogError("Validate Group Identifier: {Error}", missingServer.ToString());
                    return Result.Fail(missingServer);
                }

                ServerStepData.GroupId = input.GroupIdentifier;
                var capabilities = await deviceCapabilityHelper.GetCapabilitiesAsync().ConfigureAwait(false);
                var request = ValidateGroupRequest.PrepareRequest(input.GroupIdentifier, EnrollmentContext.DeviceData.Identifier, input.Captcha,
                    (int)EnrollmentContext.EnrollmentType, capabilities);

                var response = await restClient.PostAsJsonAsync(
                        $"{ServerStepData.ServerUrl}/deviceservices/enrollment/lanvarenenroll.aws/validategroupidentifier",
                        request)
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return await PrepareNextStepAsync(content).ConfigureAwait(false);
                }

                var error = await response.GetFriendlyError().SetLocation(stepName).ConfigureAwait(false);
                logger.LogError("Validate Group Identifier: {Error}", error.ToString());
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
