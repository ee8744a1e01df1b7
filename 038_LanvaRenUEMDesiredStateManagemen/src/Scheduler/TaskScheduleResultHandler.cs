/*
 * Consumes scheduler execution results. Results that are resource schedule results are passed to
 * the conflict-resolution feedback processor; other kinds are only logged at debug level. A null
 * result is logged and skipped. Every exception thrown while logging or processing is caught and
 * logged, so the returned task completes normally for the caller.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler;

namespace LanvaRen.UEM.DesiredStateManagement.Scheduler
{
    public class TaskScheduleResultHandler : ITaskScheduleResultHandler
    {
        private readonly IConflictResolutionFeedbackProcessor crFeedbackProcessor;
        private readonly ILogger<TaskScheduleResultHandler> logger;

        public TaskScheduleResultHandler(IConflictResolutionFeedbackProcessor crFeedbackProcessor, ILogger<TaskScheduleResultHandler> logger)
        {
            this.crFeedbackProcessor = crFeedbackProcessor;
            this.logger = logger;
        }

        public async Task HandleTaskScheduleResultAsync(TaskSchedulerExecutionResult result, CancellationToken cancellationToken)
        {
            try
            {
                if (result == null)
                {
                    logger.LogDebug("Argument result is null, stopping processing of result");
                    return;
                }
                logger.LogDebug("Processing DsmTaskSchedulerExecutionResult for {DeviceUuid}, {UserUuid} and {ScheduleId}", result.DeviceUuid, result.UserUuid, result.ScheduleId);
                // Only this derived type reaches the feedback processor; any other
                // TaskSchedulerExecutionResult ends after the debug log above.
                if (result is ResourceScheduleExecutionResult resourceScheduleResultMessage)
                {
                    logger.LogDebug("Received {@ResourceScheduleResultMessage}", resourceScheduleResultMessage);
                    await crFeedbackProcessor.ProcessResourceScheduleFeedbackAsync(resourceScheduleResultMessage, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (System.Exception exception)
            {
                // Because the catch covers System.Exception, an OperationCanceledException from
                // the token is also logged as an error here rather than passed on. The whole
                // result is logged with structured destructuring.
                logger.LogError(exception, "Error occurred while consuming {@DsmTaskSchedulerExecutionResult}", result);
            }

        }
    }
}
