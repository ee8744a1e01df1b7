/*
 * Latest execution details, one row per ScriptUuid key: time, status, result, logs, errors and an
 * optional duration.
 */
using System;
using LiteDB;

namespace Core.Model
{
    public class ScriptExecutionDetailsModel
    {
        [BsonId]
        public string ScriptUuid { get; set; }

        public DateTime LastExecutionTime { get; set; }

        public string ExecutionStatus { get; set; }

        public string ExecutionResult { get; set; }

        public string ExecutionLogs { get; set; }

        public string ExecutionErrors { get; set; }

        public double? ExecutionTime { get; set; }
    }
}
