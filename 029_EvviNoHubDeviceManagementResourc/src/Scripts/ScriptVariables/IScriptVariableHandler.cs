using System.Collections.Generic;
using System.Text;

namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptVariables
{
    /// <summary>
    /// Adds a script's variables, with lookup values resolved, in front of its command.
    /// </summary>
    public interface IScriptVariableHandler
    {
        System.Threading.Tasks.Task<StringBuilder> AddScriptVariablesAsync(StringBuilder scriptCommand, ICollection<VELVEREN.Win32.Agent.Entity.Script.ScriptVariables> scriptVariables);
    }
}
