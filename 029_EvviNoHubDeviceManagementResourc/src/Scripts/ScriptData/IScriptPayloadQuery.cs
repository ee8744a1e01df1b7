using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Script;

namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptData
{
    /// <summary>
    /// Fetches a script's definition from the server.
    /// </summary>
    public interface IScriptPayloadQuery
    {
        Task<ScriptDefinitionResponse> GetScriptDataAsync(Guid scriptUuid);
    }
}
