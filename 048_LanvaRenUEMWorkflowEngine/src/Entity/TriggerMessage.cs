/*
 * One trigger firing for a given workflow and version, with its source, evaluation data,
 * correlation and publish time, plus delivery bookkeeping: Status, AttemptCount and the last
 * attempt time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class TriggerMessage
    {
        public int MessageId { get; set; }

        public Guid TriggerId { get; set; }

        public Guid WorkflowUuid { get; set; }

        public int WorkflowVersion { get; set; }
        public TriggerSource TriggerSource { get; set; }

        public bool Evaluation { get; set; }

        public string EvaluationData { get; set; }

        public Guid CorrelationId { get; set; }

        public DateTime PublishedAtUtc { get; set; }

        public TriggerMessageStatus Status { get; set; }

        public int AttemptCount { get; set; }

        /// <summary>
        /// Nullable, so a message with no recorded attempt can hold null here.
        /// </summary>
        public DateTime? LastAttemptAtUtc { get; set; }
    }
}
