using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Entities;

namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration.Settings;

    /// <summary>
    /// The URLs are saved and checked separately from the install, so a later resilience check can
    /// reinstall using the saved URLs.
    /// </summary>
    public interface ICbLauncherSettings
    {
        /// <summary>
        /// Checks if currently Cb Sensor URLs are available for installation.
        /// </summary>
        /// <returns>Task with availability and the URLs.</returns>
        Task<(bool cbsensorURLsAvailable, string cbsensorMsiURL, string cbsensorConfigURL)> IsCbSensorURLsAvailableAsync();
        
        /// <summary>
        /// Save the Cb Sensor URLs.
        /// </summary>
        /// <param name="cbsensorMsiURL">Cb Sensor URL from 3rd Party SDts.</param>
        /// <param name="cbsensorConfigURL">Cb Sensor Config URL from 3rd Party SDts.</param>
        /// <returns>Task.</returns>
        Task SaveCbSensorURLsAsync(string cbsensorMsiURL, string cbsensorConfigURL);

        /// <summary>
        /// Save the CbSensor Install State from CbLauncher.
        /// </summary>
        /// <param name="cbsensorInstallStatus">Cb Sensor Install Status from launcher.</param>
        /// <returns>Task.</returns>
        Task SaveCbSensorInstallStatusAsync(CbSensorInstallStatusType cbsensorInstallStatus);

        /// <summary>
        /// Determines whether CbLauncher should be started.
        /// </summary>
        /// <returns>Task with result dictating if CbLauncher needs to run.</returns>
        Task<bool> ShouldStartCbLauncherAsync();
    }
