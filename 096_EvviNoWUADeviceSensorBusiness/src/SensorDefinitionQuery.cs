/*
 * Fetches one sensor's definition through an HMAC-signed GET to the device services server, using
 * the first link of the sensor's metadata. The public method signs with DateTime.MinValue first.
 * On a 401, the private overload reads the response Date header and calls itself once, signing
 * with that server time in UTC. A 204, a second 401, a missing or unparsable Date header, or any
 * other failure status each give an empty SensorDefinition. A success body is deserialized with
 * Json.NET.
 */
namespace EvviNo.WUA.DeviceSensor.Business
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Core;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using EvviNo.Hub.Logging;

    /// <summary>
    /// Condition query for a sensor definition
    /// </summary>
    public class SensorDefinitionQuery : ISensorDefinitionQuery
    {
        #region Fields
        private readonly AwHttpClient httpClient;
        private readonly IHelper helper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ILogger<SensorDefinitionQuery> logger;
        #endregion

        #region Constructors
        public SensorDefinitionQuery(IUnifiedHandler unifiedHandler, AwHttpClient httpClient, IHelper helper)
            : this(unifiedHandler, httpClient, helper, Log.CreateLogger<SensorDefinitionQuery>())
        {
        }

        public SensorDefinitionQuery(IUnifiedHandler unifiedHandler, AwHttpClient httpClient, IHelper helper, ILogger<SensorDefinitionQuery> logger)
        {
            this.unifiedHandler = unifiedHandler;
            this.httpClient = httpClient;
            this.helper = helper;
            this.logger = logger;
        }
        #endregion

        #region Methods
        #region ISensorDefinitionQuery
        /// <inheritdoc/>
        public Task<SensorDefinition> GetDefinitionForMetaDataAsync(DeviceSensorMetaData sensorMetadata)
        {
            // MinValue marks the first attempt. The 401 branch relies on this value to allow
            // exactly one retry.
            return this.GetDefinitionForMetaDataAsync(sensorMetadata, DateTime.MinValue);
        }

        private async Task<SensorDefinition> GetDefinitionForMetaDataAsync(DeviceSensorMetaData sensorMetadata, DateTime serverDateTime)
        {
            var endpoint = $"https://{this.helper.GetServerName()}/deviceServices/" + sensorMetadata.Links.First().Href;

            var key = await this.unifiedHandler.FetchHMacKeyAsync();

            // Signing is applied to the shared client before each request, so a retry signs again
            // with the server date. The same HMAC key is passed both as a string and as UTF-8
            // bytes.
            this.httpClient.SignPayload(new Uri(endpoint), "GET", await this.unifiedHandler.FetchDeviceUdidAsync(), key, /* UserUuid */ string.Empty, /* Body */ null, this.unifiedHandler.GetBundleId(),  hmacTokenBytes: Encoding.UTF8.GetBytes(key), serverDateTime: serverDateTime);

            using var response = await this.httpClient.Request.GetAsync(endpoint).ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.NoContent:
                    return new SensorDefinition();
                case HttpStatusCode.Unauthorized:
                    {
                        // A missing Date header yields no values, which the Any check below
                        // treats like a header present with no values.
                        var responseDateTimes = response.Headers.TryGetValues(HttpResponseHeader.Date.ToString(), out var dateValues) ? dateValues.ToArray() : Array.Empty<string>();
                        // A non-MinValue serverDateTime means this call is already the retry, so
                        // recursion stops after one round. A 401 without a Date header is never
                        // retried.
                        if (!responseDateTimes.Any() || serverDateTime != DateTime.MinValue)
                        {
                            return new SensorDefinition();
                        }

                        // On a parse failure, TryParse sets serverDateTime to default(DateTime),
                        // which equals MinValue and is caught by the next check.
                        DateTime.TryParse(responseDateTimes.FirstOrDefault(), out serverDateTime);
                        if (serverDateTime == DateTime.MinValue)
                        {
                            return new SensorDefinition();
                        }

                        // The parsed header time is converted to UTC before being handed to
                        // signing on the retry.
                        serverDateTime = serverDateTime.ToUniversalTime();
                        this.logger.LogDebug("HTTP call failed with 401. Attempting with server date time : {dateTime}", serverDateTime);
                        return await this.GetDefinitionForMetaDataAsync(sensorMetadata, serverDateTime).ConfigureAwait(false);
                    }
                default:
                    // An error status carries no definition: like a failed retry above, it gives
                    // an empty one; a success body is deserialized as the definition.
                    if (!response.IsSuccessStatusCode)
                    {
                        return new SensorDefinition();
                    }

                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Only a success status other than 204 reaches this line.
                    return JsonConvert.DeserializeObject<SensorDefinition>(json);
            }
        }
        #endregion
        #endregion
    }
}
