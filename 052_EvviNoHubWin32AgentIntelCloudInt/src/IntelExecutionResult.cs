namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The result of an Intel modules execution.
    /// </summary>
    public class IntelExecutionResult
    {
        public IntelExecutionResultType Result { get; set; }

        public TimeSpan NextExecution { get; set; }

        public IEnumerable<IntelModuleExecutionResult> ModuleExecutionResults { get; set; }
    }

    /// <summary>
    /// The result of one module in an execution.
    /// </summary>
    public class IntelModuleExecutionResult
    {
        public Guid ModuleId { get; set; }

        public bool Success { get; set; }

        public TimeSpan NextExecution { get; set; }

        public string ResultDetails { get; set; }
    }

    /// <summary>
    /// The client library's execution result types (same names), and NA for a result that has none.
    /// </summary>
    public enum IntelExecutionResultType
    {
        Success = 0,
        PartialSuccess = 1,
        InvalidCredentials = 2,
        NotProvisioned = 3,
        UnknownError = 4,
        Failure = 5,
        NA = 6,
    }
}
