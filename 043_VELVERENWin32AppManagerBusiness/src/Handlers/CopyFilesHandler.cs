using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Utilities.ErrorHandling;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using System.IO;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    /// Copies the source file to the target (replacing it), creating the target's folder first.
    /// </summary>
    public class CopyFilesHandler : SourceBaseProvisionHandler, IProvisionHandler
    {
        public CopyFilesHandler(IFilePathHandler sourceFilePathHandler,
            IFilePathHandler targetFilePathHandler, IFileSystemWrapper fileSystemWrapper) : base(sourceFilePathHandler, targetFilePathHandler, fileSystemWrapper)
        {
        }

        public async Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            var copyFilesEntity = (CopyFilesEntity)baseProvisionEntity;

            var provisionResponse = await base.ProcessCommandAsync(copyFilesEntity, ResourceConstants.CopyFileCommand).ConfigureAwait(false);

            if (provisionResponse.Success)
            {
                var parentDirectory = Path.GetDirectoryName(TargetFilePathHandler.ModifiedPath);
                if (!string.IsNullOrEmpty(parentDirectory) && FileSystemWrapper.IsDirectoryExists(parentDirectory) == false)
                {
                    FileSystemWrapper.CreateDirectory(parentDirectory);
                }

                FileSystemWrapper.CopyFile(SourceFilePathHandler.ModifiedPath, TargetFilePathHandler.ModifiedPath, true);
            }

            return provisionResponse;
        }
    }
}
