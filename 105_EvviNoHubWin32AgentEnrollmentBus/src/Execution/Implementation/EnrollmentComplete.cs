/*
 * Runs the final enrollment step. It lets the input handler process the completion data, launches
 * and then refreshes the Hub, and generates a device status report. Failures in any of these are
 * wrapped and logged but not passed back as a failure, and the finally block marks this handler as
 * the last step and as its own next handler. PublishStepStatus is overridden with an empty body,
 * so this step publishes no status.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Diagnostic;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Business.Utilities;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    /// <summary>
    /// Class that provides methods for enrollment complete step
    /// </summary>
    public class EnrollmentComplete : EnrollmentStepHandler
    {
        private readonly IDiagnoseDevice diagnosisHandler;
        private readonly IAutoLaunchHubHandler autoLaunchHubHandler;
        private readonly ILogger<EnrollmentComplete> logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="EnrollmentComplete" /> class.
        /// </summary>
        public EnrollmentComplete(IDiagnoseDevice diagnosisHandler, IAutoLaunchHubHandler autoLaunchHubHandler, ILogger<EnrollmentComplete> logger,
            ISerializer serializer, IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager) : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(diagnosisHandler, nameof(diagnosisHandler));
            Enforce.NotNull(autoLaunchHubHandler, nameof(autoLaunchHubHandler));
            this.diagnosisHandler = diagnosisHandler;
            this.autoLaunchHubHandler = autoLaunchHubHandler;
            this.logger = logger;
        }

        /// <summary>
        ///     Executes the Enrollment complete Step
        /// </summary>
        /// <returns>return the Enrollment status</returns>
        public override async Task<Result> Execute()
        {
            var stepName = EnumExtensions.GetName(EnrollmentStep.EnrollmentComplete);

            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            try
            {
                // The input handler is awaited first, so launching the Hub and the report wait
                // until it finishes. An exception here skips all three later calls.
                await EnrollmentInputHandler.GetEnrollmentInputAsync(EnrollmentStep.EnrollmentComplete, this.ServerStepData)
                .ConfigureAwait(false);

                // Launch comes before refresh, and the report is generated last, so an exception
                // in either Hub call also skips the report.
                await autoLaunchHubHandler.LaunchHubAsync().ConfigureAwait(false);
                await autoLaunchHubHandler.RefreshHubAsync().ConfigureAwait(false);
                diagnosisHandler.GenerateDeviceStatusReport();
            }
            catch (System.Exception ex)
            {
                var error = HubErrorResponse.Wrap(ex, stepName);
                logger.LogError(ex, "Enrollment Complete Error Response:{Response}", error.ToString());
            }
            finally
            {
                // These are set in finally, so even after an error the flow treats this as the
                // end, with this handler as its own next one.
                this.IsLastStep = true;
                this.NextStepHandler = this;
                logger.LogInformation("{stepName}: ENDED Executing", stepName);
            }
            // Reached after both the success and the catch path, so a caught error still yields
            // Ok.
            return Result.Ok();
        }

        /// <inheritdoc />
        public override void PublishStepStatus(Result result)
        {
        }
    }
}
