/*
 * Turns a positive external trigger evaluation into a TriggerMessage, hands it to the workflow
 * trigger queue and logs each outcome. A false result returns silently. An empty trigger or
 * workflow id is logged as a warning and dropped before any serialization or queue call. Only
 * calls that pass both checks reach the queue, each with a fresh correlation id and the current
 * UTC time.
 */
using System;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Messaging
{
    public sealed class ExternalTriggerEvaluationHandler : IExternalTriggerEvaluationHandler
    {
        private readonly IWorkflowTriggerQueue triggerQueue;
        private readonly ILogger<ExternalTriggerEvaluationHandler> logger;

        public ExternalTriggerEvaluationHandler(
            IWorkflowTriggerQueue triggerQueue,
            ILogger<ExternalTriggerEvaluationHandler> logger)
        {
            this.triggerQueue = triggerQueue ?? throw new ArgumentNullException(nameof(triggerQueue));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task EnqueueEvaluationAsync(
            Guid triggerUuid,
            Guid workflowUuid,
            int contextVersion,
            bool evaluationResult,
            IDictionary<string, string> payload,
            CancellationToken cancellationToken = default)
        {
            // Cancellation is checked here, before any work; after this point the token is only
            // passed on to the queue call.
            cancellationToken.ThrowIfCancellationRequested();

            // Only enqueue when the evaluation result is true.
            if (!evaluationResult)
            {
                return;
            }

            if (triggerUuid == Guid.Empty || workflowUuid == Guid.Empty)
            {
                logger.LogWarning("External trigger evaluation not enqueued: TriggerUuid or WorkflowUuid is empty. TriggerUuid={TriggerUuid}, WorkflowUuid={WorkflowUuid}.", triggerUuid, workflowUuid);
                return;
            }

            // Serialize the evaluation payload (may be empty).
            var evaluationDataJson = payload.ToJson();

            logger.LogDebug("External trigger evaluation payload for TriggerUuid={TriggerUuid} WorkflowUuid={WorkflowUuid} context version {ContextVersion}: Payload={PayloadJson}.", triggerUuid, workflowUuid, contextVersion, evaluationDataJson);

            // Evaluation is always true here because false results returned above; contextVersion
            // is carried as WorkflowVersion, and MessageId starts at 0.
            var message = new TriggerMessage
            {
                MessageId = 0,
                TriggerId = triggerUuid,
                WorkflowUuid = workflowUuid,
                WorkflowVersion = contextVersion,
                TriggerSource = TriggerSource.CLIENTTRIGGER,
                Evaluation = true,
                EvaluationData = evaluationDataJson,
                CorrelationId = Guid.NewGuid(),
                PublishedAtUtc = DateTime.UtcNow
            };

            await triggerQueue.EnqueueAsync(message, cancellationToken).ConfigureAwait(false);

            // MessageId is read after the enqueue, so this logs whatever value the message holds
            // once the queue call returns.
            logger.LogInformation(
                "External trigger evaluation enqueued. TriggerUuid={TriggerUuid} WorkflowUuid={WorkflowUuid} TriggerInbox MessageId={MessageId} CorrelationId={CorrelationId}.",
                triggerUuid,
                workflowUuid,
                message.MessageId,
                message.CorrelationId);
        }
    }
}
