using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Utilities.ErrorHandling;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    /// Deletes the file; a missing file fails the command (checked by the base).
    /// </summary>
    public class DeleteFileHandler : PathBaseProvisionHandler, IProvisionHandler
    {
        public DeleteFileHandler(IFilePathHandler filePathHandler, IFileSystemWrapper fileSystemWrapper) : base(filePathHandler, fileSystemWrapper)
        {
        }

        public async Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            var deleteFileEntity = (DeleteFileEntity)baseProvisionEntity;

            var provisionResponse = await ProcessCommandAsync(deleteFileEntity, ResourceConstants.DeleteFileCommand).ConfigureAwait(false);

            if (provisionResponse.Success)
            {
                FileSystemWrapper.DeleteFile(FilePathHandler.ModifiedPath);
            }

            return provisionResponse;
        }
    }
}
