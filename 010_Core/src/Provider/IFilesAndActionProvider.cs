using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Operations for the FilesAndActionModel persistence
    /// </summary>
    public interface IFilesAndActionProvider
    {
        /// <summary>
        /// Save FilesAndAction object to cache and file system
        /// </summary>
        /// <param name="filesAndActionModel">The object to save</param>
        /// <returns>True if save is successful</returns>
        Task<bool> SaveFilesAndActionAsync(FileAndActionModel filesAndActionModel);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="filesAndActionModels">Instance of <see cref="FileAndActionModel"/></param>
        /// <returns>True if the operation is successful</returns>
        Task<bool> SaveFilesAndActionAsync(IList<FileAndActionModel> filesAndActionModels);

        /// <summary>
        /// Get FilesAndAction object from file system or cache
        /// </summary>
        /// <param name="filesAndActionId">Identifier for the files and action</param>
        /// <returns>FilesAndAction object or null</returns>
        Task<FileAndActionModel> SelectFilesAndActionAsync(int filesAndActionId);

        /// <summary>
        /// Convenience methdo to get all <see cref="FileAndActionModel"/>
        /// </summary>
        /// <returns>An instances of <see cref="FileAndActionModel"/> array</returns>
        Task<FileAndActionModel[]> SelectAllFilesAndActionAsync();

        /// <summary>
        /// Delete files and action by job Id
        /// </summary>
        /// <param name="provisionJobId">Provision job Id</param>
        /// <returns>Task</returns>
        Task<bool> DeleteFilesAndActionByJobIdAsync(int provisionJobId);

        /// <summary>
        /// Get Files And Actions for specified product
        /// </summary>
        /// <param name="productId">Product Id</param>
        /// <returns>List of files and actions for specified product</returns>
        Task<FileAndActionModel> GetFilesAndActionsForProductAsync(string productId);
    }
}
