using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    /// <summary>
    /// Checks, with the HMAC the device now holds, that the server answers the device; then moves on to
    /// fetching the agent settings.
    /// </summary>
    public class ValidateServerConnectivityStep : EnrollmentStepHandler
    {
        private readonly IUnifiedHelper unifiedHelper;
        private readonly ILogger<ValidateServerConnectivityStep> logger;

        public ValidateServerConnectivityStep(IUnifiedHelper unifiedHelper, ILogger<ValidateServerConnectivityStep> logger, ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(unifiedHelper, nameof(unifiedHelper));
            this.unifiedHelper = unifiedHelper;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            var stepName = EnrollmentStep.ValidateServerConnectivityStep.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            try
            {
                if (!await unifiedHelper.CheckServerConnectivityAsync().ConfigureAwait(false))
                {
                    var error = HubErrorResponse.Create(ErrorCode.ServerConnectivityFailed.GetVal(), ErrorCode.ServerConnectivityFailed.GetFriendlyErrMsg(), stepName);
                    logger.LogError("Validate Server Connectivity: {Error}", error.ToString());
                    return Result.Fail(error);
                }

                var nextStepResponse = new EnrollmentResponse
                {
                    Header = new EnrollmentHeader { SessionId = ServerStepData.SessionId },
                    Status = { Code = EnrollmentStepStatus.Success },
                    NextStep = new EnrollmentNextStep { Type = EnrollmentStep.FetchAgentAndSharedDeviceSettingsStep },
                };
                return await PrepareNextStepAsync(Serializer.Serialize(nextStepResponse)).ConfigureAwait(false);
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
