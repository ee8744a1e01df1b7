namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Agent.Entity.Script;
    using Core.Model;

    /// <summary>
    /// Keeps the execution details of scripts and builds script samples from them.
    /// </summary>
    public interface IHandleScriptData
    {
        Task<bool> SaveScriptExecutionDetailAsync(Guid scriptUuid, PowershellExecutionResponse response);

        Task<List<ScriptSample>> GetScriptSampleDataAsync(IEnumerable<Guid> scriptUuids);

        Task<List<ScriptSample>> GetAllScriptSampleDataAsync();

        Task<List<ScriptExecutionDetailsModel>> GetScriptExecutionDetailAsync(string scriptUuid = "");

        Task<bool> DeleteScriptsForWorkflowAsync(Guid workflowUuid);
    }
}
