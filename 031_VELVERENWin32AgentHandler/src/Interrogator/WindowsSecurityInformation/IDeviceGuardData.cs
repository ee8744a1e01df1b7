#nullable enable

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;

/// <summary>
/// Interface to get Windows Device Guard Information.
/// </summary>
public interface IDeviceGuardData
{
    /// <summary>
    /// Check if device guard is enabled.
    /// </summary>
    /// <returns>Returns if device guard is enabled.</returns>
    bool IsDeviceGuardEnabled();
}
