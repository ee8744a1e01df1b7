using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample
{
    /// <summary>
    /// Sends the script sample of the given scripts only.
    /// </summary>
    public interface ISendScriptSample
    {
        Task<bool> SendPartialScriptSampleAsync(IEnumerable<Guid> scriptUuids);
    }
}
