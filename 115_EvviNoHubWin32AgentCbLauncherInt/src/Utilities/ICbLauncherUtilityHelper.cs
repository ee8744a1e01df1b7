using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration.Utilities;

/// <summary>
/// Only the format of the strings is checked, not whether they can be reached, so a valid result
/// does not mean the download will work.
/// </summary>
public interface ICbLauncherUtilityHelper
{
    /// <summary>
    /// Check if CbSensorMsiURL/CbSensorConfigURL are valid.
    /// </summary>
    /// <param name="cbsensorMsiURL">Cb Sensor URL from 3rd Party SDts.</param>
    /// <param name="cbsensorConfigURL">Cb Sensor Config URL from 3rd Party SDts.</param>
    /// <returns>Task, Check if URL string formats are valid.</returns>
    Task<bool> IsCbSensorURLsValidAsync(string cbsensorMsiURL, string cbsensorConfigURL);
}
