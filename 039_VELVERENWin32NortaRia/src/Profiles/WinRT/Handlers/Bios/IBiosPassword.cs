/*
 * Contract for BIOS password work: reading the password with no argument, for a Characteristic or
 * for a profile group id, checking whether one is set on the device, and setting it from a
 * submitted and an applied value.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Bios
{
    public interface IBiosPassword
    {
        Task<string> GetPasswordAsync();

        Task<string> GetPasswordAsync(Characteristic characteristic);

        Task<string> GetPasswordAsync(string profileGroupId);

        bool IsBiosPasswordSetOnDevice();

        Task<ExecutionResult> SetBiosPasswordAsync(string submittedPwd, string appliedPwd);
    }
}
