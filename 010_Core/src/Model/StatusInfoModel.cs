using System;
using System.Collections.Generic;

namespace Core.Model
{
    /// <summary>
    /// InMemory model to track status info about the Workflow process.
    /// This is used to report the Workflow status back to cloud.
    /// </summary>
    public class StatusInfoModel
    {
        public int Code { get; set; }

        public Guid ExecutionId { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Starts empty rather than null, so callers can add entries without checking.
        /// </summary>
        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }
}
