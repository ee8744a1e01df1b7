/*
 * Removes a folder with its contents after the shared path validation of the base class succeeds.
 * Deletion runs only when validation passed and the directory still exists, so a folder that is
 * already gone still yields a successful response. Exceptions from the delete itself are not
 * caught here and go to the caller.
 */
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Utilities.ErrorHandling;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    /// RemoveFolderHandler Class
    /// </summary>
    public class RemoveFolderHandler : PathBaseProvisionHandler, IProvisionHandler
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filePathHandler">File Path Handler</param>
        /// <param name="fileSystemWrapper">File System Wrapper</param>
        public RemoveFolderHandler(IFilePathHandler filePathHandler,
            IFileSystemWrapper fileSystemWrapper) : base(filePathHandler, fileSystemWrapper)
        {
        }

        /// <summary>
        /// Process the remove folder Command
        /// </summary>
        /// <param name="baseProvisionEntity">Base provide entity</param>
        /// <returns>Response</returns>
        public async Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            // The entity must be a RemoveFolderEntity; the base then needs it to also be a
            // CreateFolderEntity for its own cast to succeed.
            var removeFolderEntity = (RemoveFolderEntity)baseProvisionEntity;

            // This calls the two-argument base overload, not this method, so there is no
            // recursion.
            var provisionResponse = await ProcessCommandAsync(removeFolderEntity, ResourceConstants.RemoveFolderCommand).ConfigureAwait(false);

            if (provisionResponse.Success && FileSystemWrapper.IsDirectoryExists(FilePathHandler.ModifiedPath))
            {
                // Passing true deletes all files and subfolders under the path as well.
                FileSystemWrapper.DeleteDirectory(FilePathHandler.ModifiedPath, true);
            }

            return provisionResponse;
        }
    }
}
