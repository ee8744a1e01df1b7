namespace Intel.Ccs.Client
{
    using System;
    using System.Collections.Generic;
    using Intel.Ccs.Client.Abstractions;

    /// <summary>
    ///     Execution result class.
    /// </summary>
    public class ExecutionResult
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ExecutionResult"/> class.
        /// </summary>
        /// <param name="result">Result.</param>
        /// <param name="nextExecution">Next execution.</param>
        /// <param name="moduleExecutionResults">Module execution results.</param>
        public ExecutionResult(ExecutionResultType result, TimeSpan nextExecution, IEnumerable<ModuleExecutionResult> moduleExecutionResults)
        {
            Result = result;
            ModuleExecutionResults = moduleExecutionResults ?? throw new ArgumentNullException(nameof(moduleExecutionResults));
            NextExecution = nextExecution;
        }

        /// <summary>
        ///     Gets result.
        /// </summary>
        public ExecutionResultType Result { get; }

        /// <summary>
        ///     Gets module execution results.
        /// </summary>
        public IEnumerable<ModuleExecutionResult> ModuleExecutionResults { get; }

        /// <summary>
        ///     Gets the next execution time.
        /// </summary>
        public TimeSpan NextExecution { get; }
    }
}
