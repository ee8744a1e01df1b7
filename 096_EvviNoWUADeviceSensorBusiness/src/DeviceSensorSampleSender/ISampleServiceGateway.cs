using VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery;

namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender
{
    /// <summary>
    /// Provides an interface for sending sensor samples to a remote service asynchronously.
    /// </summary>
    public interface ISampleServiceGateway
    {
        /// <summary>
        /// Sends a collection of custom query sample information to the WUA service asynchronously.
        /// </summary>
        /// <param name="sensorAttribute">The custom query sample information to be sent.</param>
        /// <param name="userSid">The user SID for per-user sensor execution. Ignored when running in device context.</param>
        Task SendSampleAsync(IList<CustomQuerySampleInfo> sensorAttribute, string userSid);

        /// <summary>
        /// Sends an empty sensor sample to signal no latest sensor data is available.
        /// </summary>
        /// <param name="userSid">The user SID for which to send the empty sample.</param>
        Task SendEmptySensorSampleAsync(string userSid);
    }
}
