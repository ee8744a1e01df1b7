/*
 * Handles the staging mode selector step by rejecting it. Execute neither asks for input nor
 * contacts the server. It always returns a failed Result carrying the InvalidResponseStep error,
 * so a chain that reaches this step stops there with that error. The start and end of execution
 * are logged on every call.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Const;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    public class ValidateStagingModeSelectorStep : EnrollmentStepHandler
    {
        private readonly ILogger<ValidateStagingModeSelectorStep> logger;
        /// <summary>
        /// Message template whose {Response} placeholder receives the text of the error response.
        /// </summary>
        private const string ErrorMessage = "Validate StagingMode Selector Step Error Response:{Response}";

        public ValidateStagingModeSelectorStep(ILogger<ValidateStagingModeSelectorStep> logger,
            ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            this.logger = logger;
        }

        public override Task<Result> Execute()
        {
            // Calls the extension method in static form, which is the same as
            // EnrollmentStep.ValidateStagingModeSelector.GetName().
            var stepName = EnumExtensions.GetName(EnrollmentStep.ValidateStagingModeSelector);
            this.logger.LogInformation("{stepName}: STARTED Executing", stepName);

            try
            {
                var errorResponse = HubErrorResponse.Create(ErrorCode.InvalidResponseStep.GetVal(),
                    ErrorCode.InvalidResponseStep.GetFriendlyErrMsg(), stepName);

                logger.LogError(ErrorMessage, errorResponse.ToString());
                return Task.FromResult<Result>(Result.Fail(errorResponse));
            }
            catch (Exception ex)
            {
                // Reached only if creating or logging the error throws. The exception is then
                // wrapped with the step name and also returned as a failure.
                HubErrorResponse errorResponse =
                    HubErrorResponse.Wrap(ex, stepName);
                this.logger.LogError(ex, ErrorMessage, errorResponse.ToString());
                return Task.FromResult<Result>(Result.Fail(errorResponse));
            }
            finally
            {
                // Runs on both paths, so every call logs an ENDED line.
                this.logger.LogInformation("{stepName}: ENDED Executing", stepName);
            }
        }
    }
}
