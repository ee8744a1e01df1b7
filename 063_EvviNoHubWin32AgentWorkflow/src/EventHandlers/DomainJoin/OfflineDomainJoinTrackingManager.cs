/*
 * Keeps workflow steps that wait on an offline domain join outcome in one process-wide concurrent
 * dictionary keyed by workflow UUID. AddForTracking stores a step, GetallTrackedSteps hands back a
 * copy, and RemoveAllTrackedSteps empties the store. Because the dictionary is static, every
 * instance of the manager reads and changes the same set of steps.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.DomainJoin
{
    /// <summary>
    /// This class is to manage Steps that require offline domain join to be successful.
    /// </summary>
    public class OfflineDomainJoinTrackingManager : IOfflineDomainJoinTrackingManager
    {
        /// <summary>
        /// Keyed by WorkflowUuid, so the store holds at most one step per workflow.
        /// </summary>
        private static ConcurrentDictionary<Guid, WorkflowFeedbackEntity> trackingDictionary = new ConcurrentDictionary<Guid, WorkflowFeedbackEntity>();

        private readonly ILogger<OfflineDomainJoinTrackingManager> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineDomainJoinTrackingManager"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        public OfflineDomainJoinTrackingManager(ILogger<OfflineDomainJoinTrackingManager> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Add a step for tracking.
        /// </summary>
        /// <param name="workflowStep">Step instance.</param>
        /// <returns>Returns a value indicating whether the step was added.</returns>
        public bool AddForTracking(WorkflowFeedbackEntity workflowStep)
        {
            // This check runs outside the try, so whatever it does for a null step is not handled
            // by the catch below.
            Enforce.NotNull(workflowStep, nameof(workflowStep));

            try
            {
                // TryAdd returns false when the workflow UUID is already present, and in that case
                // the first step is kept. For example, adding step B for a workflow that already
                // holds step A returns false, and only A is reported later.
                bool addResult = trackingDictionary.TryAdd(workflowStep.WorkflowUuid, workflowStep);

                if (addResult)
                {
                    this.logger.LogDebug("Offline Domain Join step is added to tracking dictionary for WorkflowUuid:{WorkflowUuid}, Step:{StepName}",
                        workflowStep.WorkflowUuid,
                        workflowStep.StepName);
                }

                return addResult;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error adding offline domain join step to tracking dictionary Step:{StepName} WorkflowUuid:{WorkflowUuid} CorrelationId:{CorrelationId}",
                    workflowStep.StepName,
                    workflowStep.WorkflowUuid,
                    workflowStep.CorrelationId);

                return false;
            }
        }

        /// <summary>
        /// Returns false only when Clear throws, after logging the exception.
        /// </summary>
        public bool RemoveAllTrackedSteps()
        {
            try
            {
                trackingDictionary.Clear();
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error clearing offline domain join tracking dictionary.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// A copied list lets callers iterate while other threads add or clear steps; an empty
        /// store gives an empty list.
        /// </summary>
        public IReadOnlyCollection<WorkflowFeedbackEntity> GetallTrackedSteps()
        {
            var workflowFeedbackEntities = trackingDictionary.Values.ToList();
            return workflowFeedbackEntities;
        }
    }
}
