/*
 * Adds the Guid of the module it belongs to onto a base execution result; ModuleRunner builds one
 * per executed module.
 */
using System;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Core
{
    internal class InternalModuleExecutionResult : ModuleExecutionResult
    {
        public InternalModuleExecutionResult(Guid moduleId, bool success, string resultDetails,
            TimeSpan nextExecution) : base(success, resultDetails, nextExecution)
        {
            ModuleId = moduleId;
        }
    }
}
