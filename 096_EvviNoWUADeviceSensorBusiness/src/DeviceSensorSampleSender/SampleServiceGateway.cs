/*
 * Builds sensor samples and posts them as JSON to the device services endpoint on the configured
 * server. Each post is signed with the device's HMAC key and bundle id. A rejected post is handed
 * to HandleDeviceSensorResponseAsync, which may retry once with the server's time. SendSampleAsync
 * maps the sensors to attributes, attaches the user's sensor logs, posts, and then resets the
 * user's stored changes. SendEmptySensorSampleAsync posts a sample flagged as having all sensors
 * unassigned and clears the registry flag once the post succeeds. Both methods fetch the device
 * Udid, so the URL and the body refer to the same device.
 */
using VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery;
using VELVEREN.Win32.Unified.API;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Net;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;

namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender
{

    public class SampleServiceGateway : ISampleServiceGateway
    {
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IApiWrapper wrapper;
        private readonly ICustomQueryProvider queryProvider;
        private readonly IHelper helper;
        private readonly ILogger<SampleServiceGateway> logger;
        private readonly ISensorRegistryManager sensorRegistryManager;

        public SampleServiceGateway(IUnifiedHandler unifiedHandler, IApiWrapper wrapper, ICustomQueryProvider queryProvider, IHelper helper, ILogger<SampleServiceGateway> logger, ISensorRegistryManager sensorRegistryManager)
        {
            this.unifiedHandler = unifiedHandler;
            this.wrapper = wrapper;
            this.queryProvider = queryProvider;
            this.helper = helper;
            this.logger = logger;
            this.sensorRegistryManager = sensorRegistryManager;
        }
        /// <summary>
        /// Nothing is posted when there are no attributes and the log text is null or empty.
        /// </summary>
        public async Task SendSampleAsync(IList<CustomQuerySampleInfo> sensorAttribute, string userSid)
        {
            var sample = this.MapSensorAttributeToSample(sensorAttribute);

            string logMessage = await this.queryProvider.GetSensorLogsAsync(userSid).ConfigureAwait(false);

            if (sample.Data.SensorAttributes.Any() || !string.IsNullOrEmpty(logMessage))
            {
                string deviceUdid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
                var serverHostname = helper.GetServerName();
                string serverUrlTemplate = @"https://" + serverHostname + @"/deviceservices/devices/{0}/samples/devicesensor";
                string serverUrl = string.Format(serverUrlTemplate, deviceUdid);

                var deviceSample = new DeviceSensorRequest
                {
                    DeviceId = deviceUdid,
                    LogMessage = logMessage,
                    Sample = sample
                };

                var serializedSample = JsonConvert.SerializeObject(deviceSample);

                // DateTime.MinValue is passed as the date on the first attempt; only the retry
                // passes a real date, taken from the server's response.
                var response = await wrapper.DeviceSensorPostAsync(serverUrl,
                                                             deviceUdid,
                                                             serializedSample,
                                                             await unifiedHandler.FetchHMacKeyAsync().ConfigureAwait(false),
                                                             unifiedHandler.GetBundleId(),
                                                             DateTime.MinValue)
                                                                 .ConfigureAwait(false);

                // A 422 response is logged with the whole JSON body, then goes to the handler's
                // default branch and counts as a failure.
                if (response != null && response.HttpStatusCode == (HttpStatusCode)422)
                {
                    logger.LogWarning("DeviceSensorPost returned UnprocessableEntity for sample: {sampleJson}", serializedSample);
                }

                // The handler's result is ignored here.
                await HandleDeviceSensorResponseAsync(response, serverUrl, serializedSample, sample, true).ConfigureAwait(false);

                // Changes are reset once the post and any retry have finished, whatever status
                // came back.
                await this.queryProvider.ResetDeviceSensorChangesAsync(userSid).ConfigureAwait(false);
            }
        }

        public async Task SendEmptySensorSampleAsync(string userSid)
        {
            string deviceUdid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
            var serverHostname = helper.GetServerName();
            string serverUrlTemplate = @"https://" + serverHostname + @"/deviceservices/devices/{0}/samples/devicesensor";
            string serverUrl = string.Format(serverUrlTemplate, deviceUdid);

            var deviceSample = new DeviceSensorRequest
            {
                DeviceId = deviceUdid,
                LogMessage = string.Empty,
                Sample = new Sample
                {
                    Data = new Data { AreAllSensorsUnassigned = true },
                    CurrentTransactionId = Guid.NewGuid(),
                    PreviousTransactionId = Guid.Empty,
                    IsPartial = false
                }
            };

            var serializedSample = JsonConvert.SerializeObject(deviceSample);

            logger.LogDebug("Attempting to send empty sensor sample for {userSid}", userSid);

            // As in SendSampleAsync, the first attempt passes DateTime.MinValue as the date.
            var response = await wrapper.DeviceSensorPostAsync(serverUrl,
                                                               deviceUdid,
                                                               serializedSample,
                                                               await unifiedHandler.FetchHMacKeyAsync().ConfigureAwait(false),
                                                               unifiedHandler.GetBundleId(),
                                                               DateTime.MinValue)
                                                               .ConfigureAwait(false);

            // The unassigned registry key is deleted only on 200 OK, also after the retry with the
            // server's time, so a failed send is attempted again on a later cycle.
            if (response != null && response.HttpStatusCode == HttpStatusCode.OK
                || await HandleDeviceSensorResponseAsync(response, serverUrl, serializedSample, deviceSample.Sample, true).ConfigureAwait(false))
            {
                // Because || short-circuits, an OK first response skips the handler, so its
                // success log is not written for empty samples.
                sensorRegistryManager.DeleteSensorUnassignedRegistryKeyForUser(userSid);
                logger.LogDebug("Deleted AllSensorsUnassignedForUser registry key for {userSid} after successful empty sample.", userSid);
            }
        }

        /// <summary>
        /// Each sample gets a new CurrentTransactionId, an empty PreviousTransactionId and
        /// IsPartial false. ExecutedAt goes through ToUniversalTime, which treats values of
        /// Unspecified kind as local time.
        /// </summary>
        private Sample MapSensorAttributeToSample(IList<CustomQuerySampleInfo> sensorAttribute)
        {
            var sensorAttributes = sensorAttribute.Select(p => new VELVEREN.Win32.Agent.Entity.DeviceSensors.SensorAttribute
            {
                UuId = p.Uuid,
                Name = p.Name,
                OrganisationUuid = p.OrganisationUuid,
                DataType = p.DataType,
                Operation = p.Operation,
                Value = p.Value,
                ExecutedAt = p.ExecutedAt.ToUniversalTime()
            }).ToList();

            return new Sample
            {
                Data = new Data { SensorAttributes = sensorAttributes },
                CurrentTransactionId = Guid.NewGuid(),
                PreviousTransactionId = Guid.Empty,
                IsPartial = false
            };
        }

        /// <summary>
        /// Logs the outcome and returns true on 200 OK. On 401 or 403 it re-signs once using the
        /// server's date from the rejected response, and retry=false prevents a second retry.
        /// </summary>
        private async Task<bool> HandleDeviceSensorResponseAsync(DeviceSensorResponseWrapper response, string serverUrl, string serializedSample, Sample sample, bool retry)
        {
            // A null response cannot be retried because there is no server date to use.
            if (response == null)
            {
                this.logger.LogError("Sensors Sample sending failed with a null response");
                return false;
            }

            switch (response.HttpStatusCode)
            {
                case HttpStatusCode.OK:
                    // SensorAttributes is null in an empty sample, so the names fall back to an
                    // empty sequence and nothing is thrown.
                    this.logger.LogInformation("Sensor data sent for : {sampleNames}", string.Join(",", sample.Data.SensorAttributes?.Select(p => p.Name) ?? Enumerable.Empty<string>()));
                    return true;

                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    this.logger.LogError("Sensor sample sending failed with error {httpStatus}", response.HttpStatusCode);
                    if (retry)
                    {
                        logger.LogInformation("Retrying sensor sample sending with server date-time");

                        // The Udid and HMAC key are fetched again, and the date on the rejected
                        // response is converted to UTC before it is used to sign.
                        var serverTimeApplied = await wrapper.DeviceSensorPostAsync(serverUrl,
                                                                                    await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false),
                                                                                    serializedSample,
                                                                                    await unifiedHandler.FetchHMacKeyAsync().ConfigureAwait(false),
                                                                                    unifiedHandler.GetBundleId(),
                                                                                    response.DateTime.ToUniversalTime())
                                                                                        .ConfigureAwait(false);

                        // The recursive call passes retry=false, so there are at most two posts
                        // per send.
                        return await HandleDeviceSensorResponseAsync(serverTimeApplied, serverUrl, serializedSample, sample, false).ConfigureAwait(false);
                    }

                    break;

                // Every other status, including 422 and server errors, is logged and returns false
                // without a retry.
                default:
                    this.logger.LogError("Sensor sample sending failed with error {httpStatus}", response.HttpStatusCode);
                    break;
            }

            return false;
        }
    }
}
