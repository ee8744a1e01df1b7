/*
 * Declares one asynchronous operation that takes a provision entity and returns a process
 * response.
 */
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    public interface IProvisionHandler
    {
        Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity);
    }
}
