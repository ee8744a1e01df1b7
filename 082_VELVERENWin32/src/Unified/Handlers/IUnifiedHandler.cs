using VELVEREN.Win32.Agent.Entity;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Unified.Handlers
{
    public interface IUnifiedHandler
    {
        void InvalidateCachedDeviceUDID();

        void CacheHmacToken(string hmacToken);

        Task<string> FetchDeviceUdidAsync();

        Task<string> FetchDeviceUuidAsync();

        Task<string> FetchHMacKeyAsync();

        Task ForceDmCheckInAsync();

        Task<AgentBehaviourType> GetAgentBehaviourTypeAsync();

        string GetBundleId();

        SampleType GetDefaultSampleType();

        int GetDeviceType();

        PlatformType GetPlatformType();

        bool IsCommandPostAckRequired(DeviceQueueCommandType type);

        bool IsCommandPreAckRequired(DeviceQueueCommandType type);

        Task ReconcileDeviceUdidAsync();
    }
}
