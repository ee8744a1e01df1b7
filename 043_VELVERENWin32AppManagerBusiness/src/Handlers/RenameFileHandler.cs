using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Utilities.ErrorHandling;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    /// Rename File Handler Class
    /// </summary>
    public class RenameFileHandler : MoveFileHandler
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceFilePathHandler">Source File Path Handler</param>
        /// <param name="targetFilePathHandler">Target File Path Handler</param>
        /// <param name="fileSystemWrapper">File System Wrapper</param>
        public RenameFileHandler(IFilePathHandler sourceFilePathHandler, IFilePathHandler targetFilePathHandler, IFileSystemWrapper fileSystemWrapper)
            : base(sourceFilePathHandler, targetFilePathHandler, fileSystemWrapper)
        {
        }

        /// <summary>
        /// Process the Rename Command
        /// </summary>
        /// <param name="baseProvisionEntity">Base provide entity</param>
        /// <returns>Response</returns>
        public new async Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            var copyFilesEntity = (CopyFilesEntity)baseProvisionEntity;

            // Only the resource key differs from a move, so the error messages name the rename
            // command.
            var provisionResponse = await base.ProcessCommandAsync(copyFilesEntity, ResourceConstants.RenameFileCommand).ConfigureAwait(false);

            if (provisionResponse.Success)
            {
                ProcessCommand();
            }

            return provisionResponse;
        }
    }
}
