/*
 * Sends a user's sensor sample, choosing between an empty sample and a full one. When the registry
 * flag for unassigned sensors is set and the provider returns no current sensors, only the empty
 * sample is sent. If the flag is set but sensors still exist, the code falls through to the full
 * path. The full path sends when the provider returns sensors or reports a change.
 */
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;


namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender
{
    /// <summary>
    /// DeviceSensorSampleSender class.
    /// </summary>
    public sealed class DeviceSensorSampleSender : IDeviceSampleSender
    {
        private readonly ISampleServiceGateway sampleServiceGateway;
        private readonly ICustomQueryProvider queryProvider;
        private readonly ISensorRegistryManager sensorRegistryManager;
        private readonly ILogger<DeviceSensorSampleSender> logger;

        public DeviceSensorSampleSender(ISampleServiceGateway sampleServiceGateway, ICustomQueryProvider queryProvider, ISensorRegistryManager sensorRegistryManager, ILogger<DeviceSensorSampleSender> logger)
        {
            this.sampleServiceGateway = sampleServiceGateway;
            this.queryProvider = queryProvider;
            this.sensorRegistryManager = sensorRegistryManager;
            this.logger = logger;
        }

        public async Task SendSampleAsync(string userSid)
        {
            // Check if all sensors are unassigned and send empty sample if so
            if (sensorRegistryManager.GetSensorUnassignedRegistryKeyForUser(userSid))
            {
                // Fetch all current sensors from the Provider
                var customQueriesList = await queryProvider.GetAllCurrentSensorsAsync(userSid, loadDeviceContextSensors: false).ConfigureAwait(false);

                // The flag alone is not enough: an empty sample is sent only when the provider
                // also confirms the user has no sensors.
                if (!customQueriesList.Any())
                {
                    logger.LogDebug(message: "Sending empty sample for {UserSid}", userSid);
                    await sampleServiceGateway.SendEmptySensorSampleAsync(userSid).ConfigureAwait(false);
                    return;
                }

                logger.LogDebug(message: "Not sending empty sample for {UserSid} as sensors are assigned", userSid);
            }

            logger.LogInformation(message: "Sending full sample for {UserSid}", userSid);

            // Get all queries for full sample
            var result = await queryProvider.GetAllForFullSampleAsync(userSid, loadDeviceContextSensors: false).ConfigureAwait(false);
            // Item1 is the list of sensors for the sample and Item2 says whether a change was
            // detected.
            var customQueries = result.Item1;
            var changeDetected = result.Item2;

            // This reads as (list not null and not empty) or changeDetected. So a detected change
            // with a null list still sends, using an empty list.
            if (customQueries is not null && customQueries.Any() || changeDetected)
            {
                logger.LogInformation(message: "Sending sensor sample content: [{SensorCount}] sensors - [{SensorDetails}] for user {UserSid}", customQueries?.Count ?? 0, customQueries != null ? string.Join(", ", customQueries.Select(s => $"{s.Name}({s.Uuid})")) : "none", userSid);
                // Send the sample
                await sampleServiceGateway.SendSampleAsync(customQueries ?? new(), userSid).ConfigureAwait(false);
            }
        }
    }
}
