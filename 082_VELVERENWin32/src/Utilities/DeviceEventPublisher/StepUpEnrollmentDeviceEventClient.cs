/*
 * Publishes one step-up enrollment status event. It fetches the device UUID and skips with a
 * warning when the UUID is blank. Otherwise it builds the event with
 * CreateEventLogFromStepUpEnrollment and persists then publishes it under the
 * StepUpEnrollmentStatus type.
 */
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Enums;
using DeviceEventTypes = EvviNo.Hub.Common.Enums.DeviceEventTypes;

namespace VELVEREN.Win32.Utilities.DeviceEventPublisher
{
    public class StepUpEnrollmentDeviceEventClient : IStepUpEnrollmentDeviceEventClient
    {
        private readonly IDeviceEventsPublisherToConsole publisher;
        private readonly IDeviceEventStoreProvider deviceEventStoreProvider;
        private readonly IUnifiedHandler handler;
        private readonly ILogger<StepUpEnrollmentDeviceEventClient> logger;

        public StepUpEnrollmentDeviceEventClient(IDeviceEventsPublisherToConsole publisher,
            IDeviceEventStoreProvider deviceEventStoreProvider,
            IUnifiedHandler handler,
            ILogger<StepUpEnrollmentDeviceEventClient> logger)
        {
            this.publisher = publisher;
            this.deviceEventStoreProvider = deviceEventStoreProvider;
            this.handler = handler;
            this.logger = logger;
        }

        public async Task PublishStepUpEnrollmentAsync(bool succeeded, string message)
        {
            string deviceUuid = await handler.FetchDeviceUuidAsync().ConfigureAwait(false);
            // Returning here also means nothing is stored, so a skipped event is never retried by
            // the scheduled publisher.
            if (string.IsNullOrWhiteSpace(deviceUuid))
            {
                logger.LogWarning("Device UUID is not available. Skipping Step-Up enrollment event publish.");
                return;
            }

            var deviceEvent = DeviceEventLogHelper.CreateEventLogFromStepUpEnrollment(
                succeeded,
                message,
                deviceUuid);

            // Exceptions from storing or publishing propagate to the caller. If publishing returns
            // false, the event stays in the store for the scheduled retry.
            await DeviceEventLogHelper.PersistAndPublishAsync(
                publisher,
                deviceEventStoreProvider,
                new[] { deviceEvent },
                DeviceEventTypes.StepUpEnrollmentStatus.ToString()).ConfigureAwait(false);
        }
    }
}
