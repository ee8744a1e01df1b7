using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Script;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Script variable provider
    /// </summary>
    public interface IScriptVariableProvider
    {
        /// <summary>
        /// Saving script variables
        /// </summary>
        /// <param name="script">The script object</param>
        /// <param name="scriptUuid">The script uuid</param>
        /// <returns>Number of script variables saved</returns>
        Task<int> SaveScriptVariablesAsync(Script script, Guid scriptUuid);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="models">Collection<see cref="ScriptVariableModel"/> instances</param>
        /// <returns>Number of script variables to be saved</returns>
        Task<int> SaveScriptVariablesAsync(IList<ScriptVariableModel> models);

        /// <summary>
        /// Getting script variable for the specified script uuid
        /// </summary>
        /// <param name="scriptUuid">Script uuid</param>
        /// <returns>List of ScriptVariableInfo</returns>
        Task<List<ScriptVariableInfo>> GetScriptVariableInfoAsync(string scriptUuid);

        /// <summary>
        /// Getting script variables for the specified script uuids
        /// </summary>
        /// <param name="scriptUuids">Script uuids</param>
        /// <returns>Collection of ScriptVariableModel</returns>
        Task<IEnumerable<ScriptVariableModel>> GetScriptVariableInfoAsync(IEnumerable<Guid> scriptUuids);

        /// <summary>
        /// Remove unwanted script variables
        /// </summary>
        /// <param name="scriptUuidsTodelete">Script uuids</param>
        /// <returns>True if removed</returns>
        Task<bool> DeleteScriptVariablesAsync(IEnumerable<Guid> scriptUuidsTodelete);
    }
}
