/*
 * Fetches device or channel state over HTTP through the named "UemApi" client, issuing one GET per
 * id and publishing a timer and a status-code counter for each call. Both public getters validate
 * their ids and then share GetManyEntitiesAsync, which picks the URL template, the not-found code
 * and the wording of error messages from a channel flag. Non-success responses outside the
 * client-error category throw UemApiErrorException. Client errors end the loop early with a failed
 * Result holding the entities fetched so far. Successful bodies are deserialized with
 * DeviceStateContractResolver and collected in input order.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Services.DeviceState
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    using LanvaRen.UEM.DesiredStateManagement.Client;
    using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
    using LanvaRen.UEM.DesiredStateManagement.Exception;
    using LanvaRen.UEM.DesiredStateManagement.Result;
    using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
    using LanvaRen.UEM.Telemetry;

    using EnsureThat;

    using Newtonsoft.Json;

    /// <inheritdoc/>
    public class DeviceStateProvider : IDeviceStateProvider
    {
        /// <summary>
        /// Placeholder {0} takes the entity id and {1} the comma-joined segment names, e.g.
        /// segments "a" and "b" give "...devices/{id}?segments=a,b".
        /// </summary>
        private const string MdmDeviceStateApiUrl = "api/mdm/device-state/devices/{0}?segments={1}";
        private const string MdmDeviceStateChannelApiUrl = "api/mdm/device-state/channels/{0}?segments={1}";
        /// <summary>
        /// Supplies the named client; the metrics publisher receives the per-request timer and the
        /// counters.
        /// </summary>
        private readonly IHttpClientFactory clientFactory;
        private readonly IMetricsPublisher metricsPublisher;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStateProvider"/> class.
        /// </summary>
        /// <param name="clientFactory">httpclient.</param>
        /// <param name="metricsPublisher">Metrics publisher.</param>
        public DeviceStateProvider(IHttpClientFactory clientFactory, IMetricsPublisher metricsPublisher)
        {
            this.clientFactory = clientFactory;
            this.metricsPublisher = metricsPublisher;
        }

        /// <inheritdoc/>
        public async Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyDevicesAsync(Guid tenantUuid, IReadOnlyList<Guid> deviceUuids, CancellationToken cancellationToken, params string[] segmentNames)
        {
            // A null or empty id list throws before any HTTP request is sent.
            Ensure.Param(deviceUuids).IsNotNull();
            Ensure.Param(deviceUuids.Count).IsGt(0);

            // False selects the device route and the DeviceNotFound code.
            return await this.GetManyEntitiesAsync(deviceUuids, false, segmentNames).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyChannelsAsync(Guid tenantUuid, IReadOnlyList<Guid> channelUuids, CancellationToken cancellationToken, params string[] segmentNames)
        {
            Ensure.Param(channelUuids).IsNotNull();
            Ensure.Param(channelUuids.Count).IsGt(0);

            // True selects the channel route and the ChannelNotFound code.
            return await this.GetManyEntitiesAsync(channelUuids, true, segmentNames).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyDevicesByPublicSchemaAsync(Guid tenantUuid, IReadOnlyList<Guid> deviceUuids, CancellationToken cancellationToken, params string[] schemaNames)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>
        public Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyChannelsByPublicSchemaAsync(Guid tenantUuid, IReadOnlyList<Guid> channelUuids, CancellationToken cancellationToken, params string[] schemaNames)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>
        public Task<Result<bool>> PatchDevicesAsync(Guid tenantUuid, Guid deviceUuid, IReadOnlyList<DeviceStatePatchOperation> patchOperations, CancellationToken token)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Requests each id in turn and stops at the first client error, so a later id is never
        /// requested once an earlier one fails.
        /// </summary>
        private async Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyEntitiesAsync(IReadOnlyList<Guid> entityUuids, bool isChannelEntity, params string[] segmentNames)
        {
            var deviceStateEntityList = new List<DeviceStateEntity>();
            // Null segment names leave the query as "segments=" with an empty value.
            var segments = (segmentNames != null) ? string.Join(",", segmentNames) : string.Empty;
            var mdmDeviceStateApiUrl = isChannelEntity ? MdmDeviceStateChannelApiUrl : MdmDeviceStateApiUrl;
            var notFoundErrorCode = isChannelEntity ? ResultErrorCode.ChannelNotFound : ResultErrorCode.DeviceNotFound;
            var entityKey = isChannelEntity ? "channel" : "device";
            // One client is created per call and reused for every id in the loop.
            var httpClient = this.clientFactory.CreateClient("UemApi");
            foreach (var entityUuid in entityUuids)
            {
                HttpResponseMessage response;

                // The timer covers only the request and the counter increment; disposing it at the
                // end of the block stops it before the body is read.
                using (this.metricsPublisher.StartNewTimer("mdm-device-state-provider.timer"))
                {
                    response = await httpClient.GetAsync(string.Format(mdmDeviceStateApiUrl, entityUuid, segments)).ConfigureAwait(false);
                    this.metricsPublisher.IncrementCounter("mdm-device-state-provider.count", 1L, 1d, $"http-status-code:{(int)response.StatusCode}");
                }

                // Disposes the response at the end of each iteration, including on an early return
                // or a throw.
                using var entityResponse = response;

                // For example, a 503 response lands here, increments the failure counter and
                // throws with the body text; a 4xx response passes on to the checks below.
                if (!response.IsSuccessStatusCode && response.StatusCode.Category() != HttpStatusCodeCategory.ClientErrors)
                {
                    this.metricsPublisher.IncrementCounter("mdm-device-state-provider.failure-count", 1L, 1d, $"http-status-code:{(int)response.StatusCode}");
                    throw new UemApiErrorException((int)response.StatusCode, await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                // The failure keeps entities already fetched for earlier ids; ids after this one
                // are not requested.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return Result<IReadOnlyList<DeviceStateEntity>>.Fail(deviceStateEntityList, new ErrorInformation(notFoundErrorCode));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return Result<IReadOnlyList<DeviceStateEntity>>.Fail(deviceStateEntityList, new ErrorInformation(ResultErrorCode.Unauthorized));
                }

                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    return Result<IReadOnlyList<DeviceStateEntity>>.Fail(deviceStateEntityList, new ErrorInformation(ResultErrorCode.Forbidden));
                }

                // Any other 4xx status, such as 409, maps to Unknown with a message naming the
                // entity kind and id.
                if (response.StatusCode.Category() == HttpStatusCodeCategory.ClientErrors)
                {
                    return Result<IReadOnlyList<DeviceStateEntity>>.Fail(deviceStateEntityList, new ErrorInformation(ResultErrorCode.Unknown, $"HTTP Error Code {response.StatusCode} while fetching Device State for the {entityKey} - {entityUuid}."));
                }

                // Reaching this point with a non-success status is not possible, since every such
                // status either threw or returned above.
                if (response.IsSuccessStatusCode)
                {
                    // A fresh settings object with the custom resolver is built for each
                    // successful response.
                    var settings = new JsonSerializerSettings()
                    {
                        ContractResolver = new DeviceStateContractResolver()
                    };
                    var deviceStateEntity = JsonConvert.DeserializeObject<DeviceStateEntity>(
                        await response.Content.ReadAsStringAsync().ConfigureAwait(false),
                        settings);

                    deviceStateEntityList.Add(deviceStateEntity);
                }
            }

            // Ok is returned only when every id produced a success response; the list then has one
            // entity per id.
            return Result<IReadOnlyList<DeviceStateEntity>>.Ok(deviceStateEntityList);
        }
    }
}
