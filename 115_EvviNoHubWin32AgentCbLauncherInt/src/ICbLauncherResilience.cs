using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration;

    /// <summary>
    /// Meant to run on the hourly resilience interval, restarting the launcher only when the sensor
    /// needs healing.
    /// </summary>
    public interface ICbLauncherResilience
    {
        /// <summary>
        /// Checks the CbLauncher's status and starts CbLauncher again when the Cb Sensor needs to be healed.
        /// </summary>
        /// <returns>Task</returns>
        Task CheckAndStartCbLauncherAsync();
    }
