/*
 * Contract for Dcu command operations: importing settings, locking or unlocking them, restoring
 * defaults and setting a BIOS password, each returning an ExecutionResult.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    public interface IDcuCmdInstaller
    {
        Task<ExecutionResult> ImportSettingsAsync();

        Task<ExecutionResult> LockSettingsAsync(bool enable);

        Task<ExecutionResult> RestoreDefaultSettingsAsync();

        Task<ExecutionResult> SetBiosPasswordAsync(string password);
    }
}
