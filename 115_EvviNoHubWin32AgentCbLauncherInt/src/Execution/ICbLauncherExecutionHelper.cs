using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration.Execution;

/// <summary>
/// Timeouts and intervals are in milliseconds, matching the values in Constants.
/// </summary>
public interface ICbLauncherExecutionHelper
{
    /// <summary>
    /// Call the CbLauncher to install Cb Sensor using the provided URLs, process timeout and retry time interval.
    /// </summary>
    /// <param name="cbsensorMsiURL">Cb Sensor URL from 3rd Party SDts.</param>
    /// <param name="cbsensorConfigURL">Cb Sensor Config URL from 3rd Party SDts.</param>
    /// <param name="processTimeOut">Max time to wait for CbSensor Install.</param>
    /// <param name="retryActionTimeInterval">Interval between retries if CbSensor is not installed.</param>
    /// <returns>Task. Communicate with CbLauncher i.e. with LaucherExecutable, to install CbSensor.</returns>
    Task StartCbLauncherInstallSensorAsync(string cbsensorMsiURL, string cbsensorConfigURL, int processTimeOut,
        int retryActionTimeInterval);
    
    /// <summary>
    /// Cleanup the CbSensor Install done by CbLauncher.
    /// </summary>
    /// <param name="processTimeOut">Max time to wait for CbSensor UnInstall.</param>
    void StartCbLauncherCleanup(int processTimeOut);
}
