using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Provider for script execution details
    /// </summary>
    public interface IScriptExecutionDetailsProvider
    {
        /// <summary>
        /// Save Script Execution Details
        /// </summary>
        /// <param name="scriptExecutionDetailsModel">scriptExecutionDetailsModel</param>
        /// <returns>Save response</returns>
        Task<int> SaveExecutionDetailsAsync(ScriptExecutionDetailsModel scriptExecutionDetailsModel);

        /// <summary>
        /// Save all ScriptExecutionDetailsModel models
        /// </summary>
        /// <param name="scriptExecutionDetailsModels">List to save</param>
        /// <returns>Count of saved models</returns>
        Task<int> SaveExecutionDetailsAsync(IList<ScriptExecutionDetailsModel> scriptExecutionDetailsModels);
        
        /// <summary>
        /// Get Script Execution details
        /// </summary>
        /// <param name="scriptUuid">Script uuid to find</param>
        /// <returns>The Script Execution details</returns>
        Task<ScriptExecutionDetailsModel> GetScriptExecutionDetailAsync(string scriptUuid);

        /// <summary>
        /// Get Execution details
        /// </summary>
        /// <param name="scriptUuids">Uuids of the scripts</param>
        /// <returns>The Script Execution Details</returns>
        Task<IEnumerable<ScriptExecutionDetailsModel>> GetScriptExecutionDetailAsync(IEnumerable<Guid> scriptUuids);

        /// <summary>
        /// Remove unwanted script details
        /// </summary>
        /// <param name="scriptUuidsTodelete">Uuids of the scripts</param>
        /// <returns>True if removed</returns>
        Task<bool> DeleteScriptExecutionDetailsAsync(IEnumerable<Guid> scriptUuidsTodelete);
    }
}
