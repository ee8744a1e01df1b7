using System.Threading.Tasks;
using static EvviNo.Hub.Common.Enums.DeviceEventTypes;
using static EvviNo.Hub.HubApi.Apps.DeploymentResourceType;
using static EvviNo.Hub.HubApi.Apps.DownloadState;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.Win32Agent.Business.Events.DownloadProgress
{
    public interface IDownloadProgressHandler
    {
        Task HandleDownloadProgress(EvviNo.Hub.HubApi.Apps.DownloadProgress? downloadProgress);
    }
}
