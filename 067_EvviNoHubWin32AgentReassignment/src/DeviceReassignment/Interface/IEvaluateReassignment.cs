/*
 * Declares queries that decide whether a reassignment should run, one per user and trigger, plus
 * checks for multi-user mode, pause state and feature flags.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Reassignment;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    public interface IEvaluateReassignment
    {
        Task<bool> ReassignmentRequiredAsync(string userSid, string currentUserAccountName, Trigger trigger);

        Task<bool> MultiUserEnabledAsync();

        Task<ReassignmentFeatureFlagsContext> GetReassignmentFeatureFlagsContextAsync();

        Task<bool> CheckIfReassignmentPausedAsync();
    }
}
