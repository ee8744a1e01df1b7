/*
 * One workflow step keyed by Uuid, with its name, type, workflow and resource. Children,
 * parameters, next step, scope, retries, catches, time window policy and status info are all held
 * as strings. End flags a final step, and the step also keeps a timeout in seconds, a status and
 * its modification and report times.
 */
using System;
using LiteDB;

namespace Core.Model
{
    public class WorkflowStepModel
    {
        public string StepName { get; set; }

        public string Status { get; set; }

        public DateTime LastModifiedOn { get; set; }

        [BsonId]
        public string Uuid { get; set; }

        public string Type { get; set; }

        public string WorkflowUuid { get; set; }

        public string Resource { get; set; }

        public string Children { get; set; }

        public string Parameters { get; set; }

        public string Next { get; set; }

        public bool End { get; set; }

        public string Scope { get; set; }

        public string Retries { get; set; }

        public string Catches { get; set; }

        public long TimeoutSeconds { get; set; }

        public string TimeWindowPolicy { get; set; }

        public string StepStatusInfo { get; set; }

        public DateTime ReportedAt { get; set; } //Not needed for agent localdb, but added due to cloud report usage
    }
}
