/*
 * Lists the sensor metadata the server holds for this device, using an HMAC-signed GET to a
 * metadata endpoint keyed by the device UDID. It uses the same one-retry scheme as the definition
 * query: the first call signs with DateTime.MinValue, and a 401 whose Date header parses is
 * retried once, signed with that time in UTC. A 204, a repeated 401, a missing or bad Date header,
 * and other failure statuses all return an empty sequence; only the last of these is logged. A
 * success body is deserialized as a sequence of metadata.
 */
namespace EvviNo.WUA.DeviceSensor.Business
{
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using EvviNo.Hub.Logging;

    public class SensorMetadataQuery : ISensorMetaDataQuery
    {
        #region Fields
        private readonly AwHttpClient client;
        private readonly IHelper deviceHelper;
        private readonly IUnifiedHandler handler;
        private readonly ILogger<SensorMetadataQuery> logger;
        #endregion

        #region Constructors
        public SensorMetadataQuery(AwHttpClient httpClient, IHelper helper, IUnifiedHandler handler)
            : this(httpClient, helper, handler, Log.CreateLogger<SensorMetadataQuery>())
        {
        }

        public SensorMetadataQuery(AwHttpClient httpClient, IHelper helper, IUnifiedHandler handler, ILogger<SensorMetadataQuery> logger)
        {
            this.client = httpClient;
            this.deviceHelper = helper;
            this.handler = handler;
            this.logger = logger;
        }
        #endregion

        #region ISensorMetadataQuery
        /// <inheritdoc/>
        public async Task<IEnumerable<DeviceSensorMetaData>> GetSensorMetadataQueryAsync()
        {
            return await this.GetSensorMetadataQueryAsync(DateTime.MinValue);
        }

        private async Task<IEnumerable<DeviceSensorMetaData>> GetSensorMetadataQueryAsync(DateTime serverDateTime)
        {
            // The UDID is fetched once and used both in the URL path and as the signing device ID,
            // so the two agree.
            var deviceUuid = await this.handler.FetchDeviceUdidAsync();
            var endpoint = $"https://{this.deviceHelper.GetServerName()}" + string.Format(@"/deviceServices/devicesensors/metadata/{0}", deviceUuid);

            var key = await this.handler.FetchHMacKeyAsync();

            this.client.SignPayload(new Uri(endpoint), "GET", deviceUuid, key, /* UserUuid */ string.Empty, /* Body */ null, this.handler.GetBundleId(), hmacTokenBytes: Encoding.UTF8.GetBytes(key), serverDateTime: serverDateTime);
            using var response = await this.client.Request.GetAsync(endpoint);
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return Enumerable.Empty<DeviceSensorMetaData>();
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                var responseDateTimes = response.Headers.TryGetValues(HttpResponseHeader.Date.ToString(), out var dateValues) ? dateValues.ToArray() : Array.Empty<string>();
                // serverDateTime differs from MinValue only on the retry, so a second 401 ends
                // with an empty result instead of looping.
                if (!responseDateTimes.Any() || serverDateTime != DateTime.MinValue)
                {
                    return Enumerable.Empty<DeviceSensorMetaData>();
                }

                // If parsing fails, serverDateTime becomes default(DateTime), which equals
                // MinValue, and the check below returns empty.
                DateTime.TryParse(responseDateTimes.FirstOrDefault(), out serverDateTime);
                if (serverDateTime == DateTime.MinValue)
                {
                    return Enumerable.Empty<DeviceSensorMetaData>();
                }

                serverDateTime = serverDateTime.ToUniversalTime();
                this.logger.LogDebug("HTTP call failed with 401. Attempting with server date time :  {serverDateTime}", serverDateTime);
                // The retry builds, signs and sends a fresh request. The current response is
                // disposed when this method returns.
                return await this.GetSensorMetadataQueryAsync(serverDateTime);
            }

            // Other failures are logged and return empty instead of being deserialized.
            if (!response.IsSuccessStatusCode)
            {
                this.logger.LogDebug("Error from the sensor metadata endpoint :  {StatusCode}", response.StatusCode);
                return Enumerable.Empty<DeviceSensorMetaData>();
            }

            var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // Only a success status other than 204 reaches here.
            return JsonConvert.DeserializeObject<IEnumerable<DeviceSensorMetaData>>(json);
        }
        #endregion
    }
}
