using LanvaRen.UEM.DeviceSampling.Models.V2;

using System.Collections.Generic;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsDeviceStatus
{
    /// <summary>
    /// Appends the persistence status to the device status sample.
    /// </summary>
    public interface IPersistenceStatusProcessor
    {
        /// <summary>
        /// Processes the persistence status for the given device status sample.
        /// </summary>
        void Process(List<byte> windowsDeviceStatusSample);
    }
}
