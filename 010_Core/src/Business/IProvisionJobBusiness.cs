/*
 * Business-layer contract for provision jobs: save one, read by numeric id or by udid, list all,
 * and delete by an id string or by udid.
 */
using Core.Model;
using System.Threading.Tasks;

namespace Core.Business
{
    public interface IProvisionJobBusiness
    {
        Task<bool> SaveProvisionJobAsync(ProvisionJobModel provisionJobModel);

        Task<bool> DeleteProvisionJobAsync(string provisionJobModelId);

        Task<ProvisionJobModel> SelectProvisionJobAsync(int provisionJobId);

        Task<ProvisionJobModel> ProvisionJobByUdidAsync(string provisionJobUdid);

        Task<ProvisionJobModel[]> SelectAllProvisionJobsAsync();

        Task<bool> DeleteProvisionJobByUdidAsync(string provisionJobUdid);
    }
}
