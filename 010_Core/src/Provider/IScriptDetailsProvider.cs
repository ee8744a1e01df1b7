using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Script;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Series of operations to persist script details
    /// </summary>
    public interface IScriptDetailsProvider
    {
        /// <summary>
        /// Adding new script
        /// </summary>
        /// <param name="script">The script object</param>
        /// <param name="scriptUuid">The uuid of the script</param>
        /// <returns>True if saved</returns>
        Task<bool> SaveScriptAsync(Script script, Guid scriptUuid);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="models">List of <see cref="ScriptDetailsModel"/> instances</param>
        /// <returns>True if saved</returns>
        Task<bool> SaveScriptAsync(IList<ScriptDetailsModel> models);

        /// <summary>
        /// Getting all scripts
        /// </summary>
        /// <returns>List of ScriptDetailsModel</returns>
        Task<IReadOnlyList<ScriptDetailsModel>> GetAllScriptAsync();

        /// <summary>
        /// Getting script details for the specified uuid
        /// </summary>
        /// <param name="scriptUuid">Script uuid</param>
        /// <returns>ScriptDetailsModel</returns>
        Task<ScriptDetailsModel> GetScriptDataAsync(string scriptUuid);

        /// <summary>
        /// Getting script details for the specified uuids
        /// </summary>
        /// <param name="scriptUuids">Script uuids</param>
        /// <returns>ScriptDetailsModel collection</returns>
        Task<IEnumerable<ScriptDetailsModel>> GetScriptDataAsync(IEnumerable<Guid> scriptUuids);

        /// <summary>
        /// Get all script uuid
        /// </summary>
        /// <returns>List of uuids</returns>
        Task<List<string>> GetAllScriptUuidAsync();

        /// <summary>
        /// Remove unwanted script details
        /// </summary>
        /// <param name="scriptUuidsTodelete">Script uuids</param>
        /// <returns>True if removed</returns>
        Task<bool> DeleteScriptDetailsAsync(IEnumerable<Guid> scriptUuidsTodelete);

        /// <summary>
        /// Get the script details for the specified workflow
        /// </summary>
        /// <param name="workflowUuid">workflow uuid</param>
        /// <returns>scripts of the workflow</returns>
        Task<IEnumerable<ScriptDetailsModel>> GetScriptDetailsForWorkflowAsync(Guid workflowUuid);
    }
}
