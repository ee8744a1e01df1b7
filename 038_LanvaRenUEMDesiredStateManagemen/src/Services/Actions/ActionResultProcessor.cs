/*
 * Routes a device's action results to two feedback consumers. Results whose action has an empty
 * resource identifier are dropped, the rest go with the desired resources to the desired-state
 * feedback processor, and then to the conflict-resolution processor. Both collaborators are
 * injected once and shared across calls, and the method returns normally even when either step
 * throws.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Messaging;
using LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public class ActionResultProcessor : IActionResultProcessor
    {
        private readonly IConflictResolutionFeedbackProcessor crFeedbackProcessor;
        private readonly IDsmFeedbackProcessor dsmFeedbackProcessor;
        private readonly ILogger<ActionResultProcessor> logger;

        public ActionResultProcessor(IConflictResolutionFeedbackProcessor crFeedbackProcessor,
                                     IDsmFeedbackProcessor dsmFeedbackProcessor,
                                     ILogger<ActionResultProcessor> logger)
        {
            this.crFeedbackProcessor = crFeedbackProcessor;
            this.dsmFeedbackProcessor = dsmFeedbackProcessor;
            this.logger = logger;
        }
        
        public async Task ProcessActionResultAsync(IEnumerable<ResourceActionResult> resourceActionResult,
                                                   IEnumerable<DesiredResource> desiredResources,
                                                   Guid deviceUuid,
                                                   Guid userUuid,
                                                   Guid tenantUuid,
                                                   IDictionary<string, string> metaData,
                                                   CancellationToken cancellationToken)
        {
            try
            {
                // Where is deferred, so each processor below enumerates the source again and
                // reapplies the filter; a null ResourceAction would throw only at that point,
                // inside the try.
                var filteredResourceActionResults = resourceActionResult.Where(r => r.ResourceAction.ResourceUuid != Guid.Empty);
                await dsmFeedbackProcessor.ProcessActionResultsForFeedbackAsync(filteredResourceActionResults, desiredResources, deviceUuid, userUuid, tenantUuid, cancellationToken).ConfigureAwait(false);
                // Runs only after the desired-state step completes; if that step throws, this
                // acknowledgement step is skipped.
                await crFeedbackProcessor.ProcessActionAckForConflictResolutionAsync(filteredResourceActionResults, deviceUuid, userUuid, tenantUuid, cancellationToken).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                // Catching Exception also absorbs OperationCanceledException, so cancellation is
                // logged here rather than propagated; the log records the unfiltered input.
                logger.LogError(ex, "Error occurred while processing action results {@ResoureActionResults} for {DeviceUuid} and {UserUuid}", resourceActionResult, deviceUuid, userUuid);
            }
        }
    }
}
