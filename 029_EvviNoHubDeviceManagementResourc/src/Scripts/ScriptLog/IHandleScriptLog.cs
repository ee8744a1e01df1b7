using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptLog
{
    /// <summary>
    /// Sends the logs of script runs.
    /// </summary>
    public interface IHandleScriptLog
    {
        Task<bool> SendScriptLogsAsync(string scriptUuid = "");
    }
}
