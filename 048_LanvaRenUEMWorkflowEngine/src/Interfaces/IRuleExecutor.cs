/*
 * Declares a rule check that compares several actual values against one expected value with a
 * comparison operator, for a workflow.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IRuleExecutor
    {
        bool ExecuteRules(System.Guid workflowUuid, IEnumerable<object> actualValues, ComparisionOperatorType condition, object expectedValue);
    }
}
