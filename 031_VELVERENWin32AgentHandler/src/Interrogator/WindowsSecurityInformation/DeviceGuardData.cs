using LanvaRen.UEM.DeviceSampling.Models;
using Microsoft.Extensions.Logging;
using System;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Device.Management.Providers;


namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;

/// <summary>
/// Device Guard State.
/// </summary>
public class DeviceGuardData : IDeviceGuardData
{      
    /// <summary>
    /// Code integrity status enforced
    /// </summary>
    private const uint CodeIntegrityStatusEnforced = 2;

    // Windows Internal Provider for WMI Query
    private readonly IWindowsProvider windowsProvider;
    private readonly ILogger<DeviceGuardData> logger;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="windowsProvider"> Windows Local Provider</param>
    /// <param name="logger">Logging instance</param>
    public DeviceGuardData(IWindowsProvider windowsProvider, ILogger<DeviceGuardData> logger)
    {
        Enforce.NotNull(windowsProvider, nameof(windowsProvider));
        this.windowsProvider = windowsProvider;
        this.logger = logger;
    }

    /// <summary>
    /// Get device guard state.
    /// </summary>
    /// <returns>
    /// Returns true if the code integrity policy is enforced.
    /// </returns>
    public bool IsDeviceGuardEnabled()
    {
        try
        {
            var deviceGuardObject = this.windowsProvider.GetDeviceGuard();
            // Only status 2 counts as enforced; audit mode or off returns false.
            return deviceGuardObject.CodeIntegrityPolicyEnforcementStatus == CodeIntegrityStatusEnforced;
        }
        catch (Exception exception)
        {
            this.logger.LogError(exception, "Error on DeviceGuard WMI Query.");
            // The exception is logged and rethrown, so callers must handle a failed WMI query
            // themselves; it is never reported as false.
            throw;
        }
    }
}
