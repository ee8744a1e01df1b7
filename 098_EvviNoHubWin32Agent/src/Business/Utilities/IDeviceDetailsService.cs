using System.Threading.Tasks;
using EvviNo.Hub.HubApi;

namespace EvviNo.Hub.Win32Agent.Business.Utilities
{
    public interface IDeviceDetailsService
    {
        Task<DeviceDetailData> GetDeviceDetailDataAsync();
    }
}
