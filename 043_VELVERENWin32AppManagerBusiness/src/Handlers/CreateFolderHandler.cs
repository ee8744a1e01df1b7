using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Utilities.ErrorHandling;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    /// Creates the folder (an existing one is left as it is).
    /// </summary>
    public class CreateFolderHandler : PathBaseProvisionHandler, IProvisionHandler
    {
        public CreateFolderHandler(IFilePathHandler filePathHandler, IFileSystemWrapper fileSystemWrapper) : base(filePathHandler, fileSystemWrapper)
        {
        }

        public async Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            var createFolderEntity = (CreateFolderEntity)baseProvisionEntity;

            var provisionResponse = await ProcessCommandAsync(createFolderEntity, ResourceConstants.CreateFolderCommand).ConfigureAwait(false);

            if (provisionResponse.Success && FileSystemWrapper.IsDirectoryExists(FilePathHandler.ModifiedPath) == false)
            {
                FileSystemWrapper.CreateDirectory(FilePathHandler.ModifiedPath);
            }

            return provisionResponse;
        }
    }
}
