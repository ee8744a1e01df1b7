/*
 * Declares one check for whether device guard is enabled.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    public interface IDeviceGuardData
    {
        bool IsDeviceGuardEnabled();
    }
}
