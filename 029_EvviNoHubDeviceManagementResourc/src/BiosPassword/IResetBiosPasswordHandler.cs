using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;

namespace EvviNo.Hub.DeviceManagementResources.BiosPassword
{
    /// <summary>
    /// Resets the BIOS password a profile asks for, before and after the profile is installed.
    /// </summary>
    public interface IResetBiosPasswordHandler
    {
        Task<ExecutionResult> HandleResetBiosPasswordIfApplicableAsync(ProfilePayload profilePayload);

        Task<ExecutionResult> UpdateAppliedBiosPasswordIfApplicableAsync(ProfilePayload profilePayload);
    }
}
