/*
 * Posts device events to the management server as JSON through the secure REST client. The first
 * overload wraps a single event type, description and optional attributes in a DeviceEventPayload.
 * It sends the payload to the server's device event log endpoint, fetching the device UDID once
 * and caching it. The second overload sends a batch of schema-registry EventLog items to a device
 * gateway URL built from the device_uuid of the first item. The first overload swallows and logs
 * every exception. The second reports failure by returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.GenericHelper;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Win32Agent.Common.Util;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Unified.DeviceEventPublisher
{
    public class DeviceEventPayload
    {
        public string DeviceIdentifier { get; private set; }
        public string Description { get; private set; }
        public int EventType { get; private set; }
        public int DeviceType { get; private set; }
        public Dictionary<string, string> ExtraAttributes { get; private set; }

        public DeviceEventPayload(string deviceIdentifier, int eventType, string description,
            Dictionary<string, string> extraAttributes = null)
        {
            this.DeviceIdentifier = deviceIdentifier;
            this.EventType = eventType;
            this.Description = description;
            // DeviceType is fixed at 12 for every payload; no constructor argument changes it.
            this.DeviceType = 12;
            this.ExtraAttributes = extraAttributes;
        }
    }

    public class DeviceEventsPublisherToConsole : IDeviceEventsPublisherToConsole
    {
        private readonly IUemSecureRestClient restClient;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IHelper helper;
        private readonly ILogger<DeviceEventsPublisherToConsole> logger;
        private bool isInitialized;
        private string deviceId;

        public DeviceEventsPublisherToConsole(
            IUemSecureRestClient restClient,
            IUnifiedHandler unifiedHandler,
            IHelper helper,
            ILogger<DeviceEventsPublisherToConsole> logger)
        {
            Enforce.NotNull(restClient, "rest client is mandatory to send device event logs");
            Enforce.NotNull(unifiedHandler, "unified handler is mandatory to send device event logs");
            Enforce.NotNull(helper, "helper is mandatory to send device event logs");

            this.restClient = restClient;
            this.unifiedHandler = unifiedHandler;
            this.helper = helper;
            this.logger = logger;
        }

        public async Task PublishEventAsync(DeviceEventTypes eventType, string eventDescription, Dictionary<string, string> extraAttributes = null)
        {
            try
            {
                // The UDID is cached after the first successful fetch. If the fetch throws,
                // isInitialized stays false and the next call tries again.
                if (!isInitialized)
                {
                    deviceId = await this.unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
                    isInitialized = true;
                }

                var httpResponseMessage = await this.restClient.PostAsJsonAsync(
                    GetDeviceLogEndPointURL(),
                    new DeviceEventPayload(deviceId, (int)eventType, eventDescription, extraAttributes))
                    .ConfigureAwait(false);

                // The null-conditional logs null if the client returned no response; the status is
                // only logged and does not affect the outcome.
                this.logger.LogInformation("{ResponseStatus}", httpResponseMessage?.StatusCode.ToString());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while publishing event.");
            }
        }

        public async Task<bool> PublishEventAsync(IEnumerable<EventLog> eventLogs)
        {
            // A null or empty batch returns false with a warning and sends nothing.
            if (eventLogs?.Any() != true)
            {
                this.logger.LogWarning("Device Event logs is empty.");
                return false;
            }

            // Only the first log's context is read, and the whole batch goes to that device's URL.
            if (!eventLogs.First().EventContext.TryGetValue("device_uuid", out string deviceId) || string.IsNullOrEmpty(deviceId))
            {
                this.logger.LogError("No device_uuid in EventLog.EventContext.");
                return false;
            }

            // Guid.Parse runs outside the try, so a device_uuid that is not a GUID reaches the
            // caller as a FormatException instead of returning false.
            var url = this.helper.GetDeviceGatewayEventLogUrl(Guid.Parse(deviceId));

            try
            {
                var httpResponseMessage = await this.restClient.PostAsJsonAsync(url,
                        eventLogs)
                    .ConfigureAwait(false);

                this.logger.LogInformation("Publishing event logs status: {StatusCode}", httpResponseMessage.StatusCode);

                // Returns true only for a 2xx status. Exceptions become false through the catch
                // below.
                return httpResponseMessage.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception while publishing events.");
                return false;
            }
        }

        private string GetDeviceLogEndPointURL()
        {
            return "https://" + helper.GetServerName() + "/deviceservices/awmdmsdk/v3/deviceeventlog";
        }

    }
}
