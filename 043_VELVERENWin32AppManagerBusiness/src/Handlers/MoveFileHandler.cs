using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Utilities.ErrorHandling;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using System;
using System.IO;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    /// MoveFileHandler Class
    /// </summary>
    public class MoveFileHandler : SourceBaseProvisionHandler, IProvisionHandler
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceFilePathHandler">Source File Path Handler</param>
        /// <param name="targetFilePathHandler">Target File Path Handler</param>
        /// <param name="fileSystemWrapper">File System Wrapper</param>
        public MoveFileHandler(IFilePathHandler sourceFilePathHandler,
            IFilePathHandler targetFilePathHandler, IFileSystemWrapper fileSystemWrapper) : base(sourceFilePathHandler, targetFilePathHandler, fileSystemWrapper)
        {
        }

        /// <summary>
        /// Process the move file Command
        /// </summary>
        /// <param name="baseProvisionEntity">Base provide entity</param>
        /// <returns>Response</returns>
        public async Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            // A cast failure here throws out of this method, because no try/catch wraps it.
            var copyFilesEntity = (CopyFilesEntity)baseProvisionEntity;

            var provisionResponse = await base.ProcessCommandAsync(copyFilesEntity, ResourceConstants.MoveFileCommand).ConfigureAwait(false);

            if (provisionResponse.Success)
            {
                // The move runs only after validation succeeds. Exceptions from the move itself
                // propagate to the caller.
                ProcessCommand();
            }

            return provisionResponse;
        }

        /// <summary>
        /// To Process the Move File Command
        /// </summary>
        protected void ProcessCommand()
        {
            // Name is the last path segment of the target, which is used to derive its parent
            // folder.
            var directoryName = new DirectoryInfo(TargetFilePathHandler.ModifiedPath).Name;

            //// removing the folder name
            //// SandBox/Program Files/ABC => SandBox/Program Files/
            var modifiedPath = TargetFilePathHandler.ModifiedPath;
            // Only the last occurrence of the segment is removed, so a target such as C:\ABC\ABC
            // keeps its earlier segments.
            var segmentIndex = Math.Max(modifiedPath.LastIndexOf("\\" + directoryName, StringComparison.Ordinal),
                modifiedPath.LastIndexOf("/" + directoryName, StringComparison.Ordinal));
            var parentDirectory = segmentIndex >= 0 ? modifiedPath.Remove(segmentIndex, directoryName.Length + 1) : modifiedPath;

            //// check if the directory exists
            //// if not, create the directory
            if (FileSystemWrapper.IsDirectoryExists(parentDirectory) == false)
            {
                // The parent folder is created first so that the move does not fail on a missing
                // directory.
                FileSystemWrapper.CreateDirectory(parentDirectory);
            }

            FileSystemWrapper.FileMove(SourceFilePathHandler.ModifiedPath, TargetFilePathHandler.ModifiedPath);
        }
    }
}
