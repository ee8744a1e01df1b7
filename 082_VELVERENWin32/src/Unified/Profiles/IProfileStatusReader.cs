using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.Unified.Profiles
{
    public interface IProfileStatusReader
    {
        Task<ICollection<DeviceStateProfileEntity>> GetProfilesAsync(string userSid, bool loadOnlyDeviceProfiles = false, bool loadOnlyHubTargetedProfiles = false);
    }
}
