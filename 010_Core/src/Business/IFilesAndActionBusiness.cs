/*
 * Business-layer contract for files-and-action records, which can be read by numeric id, by udid
 * or by product id, listed in full, and deleted by udid or by provision job id.
 */
using Core.Model;
using System.Threading.Tasks;

namespace Core.Business
{
    public interface IFilesAndActionBusiness
    {
        Task<bool> SaveFilesAndActionAsync(FileAndActionModel filesAndActionModel);

        Task<FileAndActionModel> SelectFilesAndActionAsync(int filesAndActionId);

        Task<FileAndActionModel> SelectFilesAndActionByUdidAsync(string filesAndActionUdid);

        Task<FileAndActionModel[]> SelectAllFilesAndActionAsync();

        Task<bool> DeleteFilesAndActionByUdidAsync(string filesAndActionUdid);

        Task<bool> DeleteFilesAndActionByJobIdAsync(int provisionJobId);

        Task<FileAndActionModel> GetFilesAndActionsForProductAsync(string productId);
    }
}
