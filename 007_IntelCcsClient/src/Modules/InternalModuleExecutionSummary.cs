/*
 * Immutable holder for one execution pass: the per-module results, the shortest wait before any
 * module runs next, and the failure count.
 */
using System;
using System.Collections.Generic;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Modules
{
    internal class InternalModuleExecutionSummary
    {
        public List<ModuleExecutionResult> ModuleExecutionResults { get; }
        public TimeSpan MinNextModuleExecution { get; }
        public int FailuresCount { get; }

        public InternalModuleExecutionSummary(List<ModuleExecutionResult> moduleExecutionResults,
            TimeSpan minNextModuleExecution, int failuresCount)
        {
            // Only the list is null-checked, and it is kept by reference, so later changes by the
            // caller show through.
            ModuleExecutionResults =
                moduleExecutionResults ?? throw new ArgumentNullException(nameof(moduleExecutionResults));
            MinNextModuleExecution = minNextModuleExecution;
            FailuresCount = failuresCount;
        }
    }
}
