/*
 * Declares updating the forced device-reassignment state from an entitlements result and reporting
 * the outcome as a bool.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.Win32Agent.DSM.Handlers.DeviceReassignment
{
    public interface IDeviceReassignmentStateHandler
    {
        bool UpdateForceDeviceReassignmentState(Result<ResourcesResponse> entitlements);
    }
}
