/*
 * Basic device facts: product ID number, OS version, machine name and power status. Power status
 * is typed through the PowerStatus alias for the agent's SystemPowerStatus entity.
 */
using PowerStatus = VELVEREN.Win32.Agent.Entity.DeviceDetails.SystemPowerStatus;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public interface IDeviceInformationHelper
    {
        int GetProductIdNumber();
        string GetOperatingSystemVersion();
        string GetMachineName();
        PowerStatus GetSystemPowerStatus();
    }
}
