/*
 * Runs a fixed sequence of drift action processors over one device's resource actions, one after
 * another in the order they were supplied. Before each processor, the loop checks for cancellation
 * and asks the policies factory for a policy keyed by the processor's name. A policy that returns
 * false skips only that processor. Any exception ends the whole run and is logged rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors.ProcessorExecutionPolicies;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors
{
    public sealed class DriftActionProcessorPipeline : IDriftActionProcessorPipeline
    {
        private readonly List<IDriftActionProcessor> driftActionProcessors;
        private readonly IDriftActionProcessorExecutionPoliciesFactory processorExecutionPoliciesFactory;
        private readonly ILogger<DriftActionProcessorPipeline> logger;

        public DriftActionProcessorPipeline(IEnumerable<IDriftActionProcessor> driftActionProcessors, IDriftActionProcessorExecutionPoliciesFactory processorExecutionPoliciesFactory, ILogger<DriftActionProcessorPipeline> logger)
        {
            // Materializes the injected sequence once, so the processor order is fixed at
            // construction and the sequence is not re-enumerated on every run.
            this.driftActionProcessors = [.. driftActionProcessors];
            this.processorExecutionPoliciesFactory = processorExecutionPoliciesFactory;
            this.logger = logger;
        }

        public async Task ExecuteAsync(List<ResourceAction> actions, ResourcesResponse resourcesResponse, DeviceStateEntity device, List<DesiredResource> desiredResources, CancellationToken cancellationToken)
        {
            try
            {
                foreach (var actionProcessor in driftActionProcessors)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        logger.LogError("Cancellation requested, stopping drift action processor pipeline execution.");
                        // Returns quietly instead of throwing, so processors that already ran keep
                        // their effects and the caller sees a normal completion.
                        return; // Stop processing further if cancellation is requested
                    }

                    // A null policy means none is registered for this name, and the processor then
                    // runs unconditionally.
                    var executionPolicy = processorExecutionPoliciesFactory.GetExecutionPolicy(actionProcessor.ProcessorName);
                    if (executionPolicy != null)
                    {
                        var shouldExecute = await executionPolicy.ShouldExecuteAsync(device, resourcesResponse, cancellationToken).ConfigureAwait(false);
                        if (!shouldExecute)
                        {
                            // The log names the processor by its type name, which may differ from
                            // the ProcessorName used for the policy lookup; a null CustomerUuid is
                            // logged as Guid.Empty.
                            logger.LogInformation(
                                "Skipping processor {ProcessorName} as per execution policy. {@Context}",
                                actionProcessor.GetType().Name,
                                new
                                {
                                    DeviceUuid = device.Uuid,
                                    DeviceType = device.Type,
                                    TenantUuid = device.TenantUuid,
                                    CustomerUuid = device.CustomerUuid ?? Guid.Empty
                                }
                            );
                            continue; // Skip this processor
                        }
                    }

                    // Every processor receives the same list instances, so changes one processor
                    // makes to them are visible to the processors after it.
                    await actionProcessor.ProcessActionsAsync(actions, resourcesResponse, device, desiredResources, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (System.Exception ex)
            {
                // A failure in one processor stops all later ones, and the returned task still
                // completes successfully, including when a processor throws
                // OperationCanceledException.
                logger.LogError(ex, "Error executing drift action processor pipeline");
            }
        }
    }
}
