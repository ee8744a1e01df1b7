/*
 * Handles error code 8175, where the user belongs to an exclusion group. It stops further
 * reassignment attempts through the resilience handler and then returns event data that describes
 * the refusal. The work is synchronous, so the result is wrapped in a completed task. The returned
 * data leaves PublishEventToConsole false and EventType at NoEvent. A caller must change them if
 * the event should reach the console.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers
{
    public class ExclusionGroupErrorCodeHandler : IDeviceReassignmentErrorCodeHandler
    {
        private readonly IReassignmentResilienceHandler resilienceHandler;
        private readonly ILogger<ExclusionGroupErrorCodeHandler> logger;

        public ExclusionGroupErrorCodeHandler(IReassignmentResilienceHandler resilienceHandler,
            ILogger<ExclusionGroupErrorCodeHandler> logger)
        {
            Enforce.NotNull(resilienceHandler, nameof(resilienceHandler));
            Enforce.NotNull(logger, nameof(logger));

            this.resilienceHandler = resilienceHandler;
            this.logger = logger;
        }

        public Task<ReassignmentPublishEventData> HandleErrorCodeAsync(ReassignmentData reassignmentData)
        {
            logger.LogWarning($"device reassignment : Trying to recover from error code 8175 (user in exclusion group) from device reassignment authorize endpoint.");

            // Cancelling happens before the result is built, so attempts have already stopped when
            // the caller receives code 8175.
            resilienceHandler.CancelReassignmentAttempts();

            logger.LogInformation($"device reassignment : Canceled reassignment attempt for the user since user is added to exclusion group.");

            string eventMessage = "User is from reassignment restricted group.";

            // The ErrorCode here matches the 8175 named in the log messages above.
            var reassignmentPublishEventData = new ReassignmentPublishEventData
            {
                EventMessageToPublish = eventMessage,
                ErrorCode = 8175
            };

            return Task.FromResult(reassignmentPublishEventData);
        }
    }
}
