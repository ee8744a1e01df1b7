/*
 * Accepts, asynchronously and with optional cancellation, the boolean outcome of an external
 * trigger's evaluation for one workflow and context version, together with a string payload.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IExternalTriggerEvaluationHandler
    {
        Task EnqueueEvaluationAsync(
            Guid triggerUuid,
            Guid workflowUuid,
            int contextVersion,
            bool evaluationResult,
            IDictionary<string, string> payload,
            CancellationToken cancellationToken = default);
    }
}
