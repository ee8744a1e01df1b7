using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model.Script;

namespace Core.Provider.Scripts
{
    /// <summary>
    /// Provider for <see cref="ScriptWorkflowMapModel"/>
    /// </summary>
    public interface IScriptWorkflowMapProvider
    {
        /// <summary>
        /// Save script and workflow mapping
        /// </summary>
        /// <param name="scriptUuid">Script uuid</param>
        /// <param name="workflowUuid">Workflow uuid</param>
        /// <returns>True if saved</returns>
        Task<bool> SaveScriptWorkflowMapAsync(Guid scriptUuid, Guid workflowUuid);

        /// <summary>
        /// Get script workflow mapping
        /// </summary>
        /// <param name="scriptUuid">Script uuid</param>
        /// <param name="workflowUuid">Workflow uuid</param>
        /// <returns>Instance of ScriptWorkflowMapModel</returns>
        Task<ScriptWorkflowMapModel> GetScriptWorkflowMapAsync(Guid scriptUuid, Guid workflowUuid);

        /// <summary>
        /// Get all workflow mapping
        /// </summary>
        /// <param name="workflowUuid">Workflow uuid to find</param>
        /// <returns>Collection of ScriptWorkflowMapModel</returns>
        Task<IEnumerable<ScriptWorkflowMapModel>> GetAllWorkflowMapAsync(Guid workflowUuid);

        /// <summary>
        /// Delete workflow map
        /// </summary>
        /// <param name="workflowUuid">Workflow uuid</param>
        /// <returns>True if deleted</returns>
        Task<bool> DeleteWorkflowMapAsync(Guid workflowUuid);

        /// <summary>
        /// Get all workflow for the passed script uuid
        /// </summary>
        /// <param name="scriptUuid">Script uuid to find</param>
        /// <returns>All workflow uuid for the script map</returns>
        Task<IEnumerable<ScriptWorkflowMapModel>> GetAllScriptMapAsync(Guid scriptUuid);
    }
}
