/*
 * Contract for running a script for a workflow within a timeout given in seconds.
 */
using VELVEREN.Win32.Agent.Entity.Script;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.ScriptExecutionProvider
{
    public interface IScriptProcessor
    {
        Task<ScriptExecutionResponse> ExecuteScriptAsync(Guid scriptUuid, Guid workflowUuid, int executionTimeoutInSeconds);
    }
}
