using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Utilities.ErrorHandling;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    /// RenameFolderHandler Class
    /// </summary>
    public class RenameFolderHandler : SourceBaseProvisionHandler, IProvisionHandler
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceFilePathHandler">Source File Path Handler</param>
        /// <param name="targetFilePathHandler">Target File Path Handler</param>
        /// <param name="fileSystemWrapper">File System Wrapper</param>
        public RenameFolderHandler(IFilePathHandler sourceFilePathHandler,
            IFilePathHandler targetFilePathHandler, IFileSystemWrapper fileSystemWrapper) : base(sourceFilePathHandler, targetFilePathHandler, fileSystemWrapper)
        {
        }

        /// <summary>
        /// Process the Rename Folder Command
        /// </summary>
        /// <param name="baseProvisionEntity">Base provide entity</param>
        /// <returns>Response</returns>
        public async Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            // A cast failure here throws out of this method, because no try/catch wraps it.
            var renameFolderEntity = (RenameFolderEntity)baseProvisionEntity;

            var provisionResponse = await ProcessCommandAsync(renameFolderEntity, ResourceConstants.RenameFolderCommand).ConfigureAwait(false);

            if (provisionResponse.Success)
            {
                // Source and target path handlers are resolved by the base handler during
                // validation.
                FileSystemWrapper.MoveDirectory(SourceFilePathHandler.ModifiedPath, TargetFilePathHandler.ModifiedPath);
            }

            return provisionResponse;
        }
    }
}
