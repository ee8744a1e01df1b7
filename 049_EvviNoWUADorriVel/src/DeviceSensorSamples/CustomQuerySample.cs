using VELVEREN.Win32.Utilities.Samples;
using Microsoft.Extensions.Logging;
using EvviNo.WUA.DeviceSensor.Business;

namespace EvviNo.WUA.DorriVel.DeviceSensorSamples
{
    /// <summary>
    /// custom sample to test custom query command
    /// </summary>
    public class CustomQuerySample : ISample
    {
        private readonly ISensorUserContextProvider sensorUserContextProvider;
        private readonly IDeviceSensorFacade deviceSensorFacade;
        private readonly ILogger<CustomQuerySample> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomQuerySample"/> class.
        /// </summary>
        /// <param name="sensorUserContextProvider">Sensor user context provider</param>
        /// <param name="deviceSensorFacade">Time triggered device sensor handler</param>
        /// <param name="logger">Logger</param>
        public CustomQuerySample(
            ISensorUserContextProvider sensorUserContextProvider,
            IDeviceSensorFacade deviceSensorFacade,
            ILogger<CustomQuerySample> logger)
        {
            this.sensorUserContextProvider = sensorUserContextProvider;
            this.deviceSensorFacade = deviceSensorFacade;
            this.logger = logger;
        }

        /// <summary>
        /// Sends sample to Sfd.
        /// </summary>
        /// <returns>True if custom query sends successfully, false otherwise.</returns>
        public async Task<bool> SendSampleAsync()
        {
            try
            {
                // The user SID and the device-only flag come from the same context, so the partial
                // sample runs for the current user or for the device alone.
                var sensorUserContext = await this.sensorUserContextProvider.GetSensorUserContextAsync().ConfigureAwait(false);
                await this.deviceSensorFacade.ProcessPartialSensorSampleAsync(sensorUserContext.UserSid, sensorUserContext.DeviceContextOnly)
                    .ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including from getting the context, is logged and returned as false
                // so the sample caller keeps running.
                this.logger.LogError(ex, "Failed to send custom query sample.");
            }

            return false;
        }
    }
}
