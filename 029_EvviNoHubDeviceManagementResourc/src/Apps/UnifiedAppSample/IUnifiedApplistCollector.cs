/*
 * Collects app data into an AppCollectionEntity, adding unmanaged apps only when the flag asks for
 * them.
 */
using System.Threading.Tasks;
using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.DeviceManagementResources.Apps.UnifiedAppSample
{
    public interface IUnifiedApplistCollector
    {
        Task<Result<AppCollectionEntity>> CollectAllAppDataAsync(bool collectUnmanagedAppData);
    }
}
