namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptExecutor
{
    using System;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.Script;

    /// <summary>
    /// Runs one script resource on this device.
    /// </summary>
    public interface IScriptExecutor
    {
        Task<ScriptExecutionResponse> ExecuteScriptAsync(Guid scriptUuid, int executionTimeoutInSeconds);
    }
}
