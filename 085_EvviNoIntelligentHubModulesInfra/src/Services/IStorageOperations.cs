using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Storage Operation interface.
    /// </summary>
    public interface IStorageOperations
    {
        /// <summary>
        /// Method to delete all the files from local directory.
        /// </summary>
        /// <param name="excludedList"></param>
        /// <returns></returns>
        Task DeleteAllFilesFromLocal(List<string> excludedList = null);

        /// <summary>
        /// Method to delete individual file from local directory.
        /// </summary>
        /// <param name="fileName">Name of the file to be deleted.</param>
        /// <returns></returns>
        Task DeleteFileFromLocal(string fileName);

        /// <summary>
        /// Method to  check the file exist by path.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        Task<bool> DoesFileExistInLocal(string fileName);
    }
}
