/*
 * Fetches device and channel state from a remote Device State HTTP service and applies patch
 * operations to one device, reporting HTTP and exception failures as Result values while argument
 * checks throw. The four public read methods validate input, call GetDeviceStatesAsync, and turn
 * its generic DeviceOrChannelNotFound code into a device- or channel-specific one.
 * GetDeviceStatesAsync caps a read at 100 entities and resolves schemas from segment names when no
 * schemas are given. It then sends one POST per batch of at most ten schemas and merges each
 * batch's devices by UUID. PatchDevicesAsync sends one PATCH request and treats only 204 as
 * success, and both paths record timers and status-tagged counters through the metrics publisher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Client;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.Request;
using static LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.Request.PatchV1;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.Response;
using LanvaRen.UEM.DesiredStateManagement.Mapper;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using LanvaRen.UEM.Telemetry;
using EnsureThat;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DeviceState
{
    /// <summary>
    /// Device State API provider.
    /// </summary>
    public class DeviceStateApiProvider : IDeviceStateProvider
    {
        /// <summary>
        /// Relative path with no leading slash, so HttpClient resolves it beneath the base
        /// address's path. Every read batch is POSTed here.
        /// </summary>
        private const string DeviceStateUrl = "device-state/v5/devices/query";
        /// <summary>
        /// The leading slash makes this resolve from the root of the base address's host, unlike
        /// DeviceStateUrl. Only the PATCH request uses it.
        /// </summary>
        private const string ResourcePathV2 = "/device-state/v2/devices";
        
        /// <summary>
        /// Upper bound on devices plus channels combined in one read. Larger requests fail before
        /// any HTTP call is made.
        /// </summary>
        private const int MaxEntitiesAllowed = 100;
        /// <summary>
        /// Schemas per POST. A list of 25 schemas is sent as batches of 10, 10 and 5.
        /// </summary>
        private const int MaxSchemasAllowed = 10;
        /// <summary>
        /// The named client "DeviceStateApi" is created from this factory on every call. This class
        /// sets no base address or headers itself.
        /// </summary>
        private readonly IHttpClientFactory httpClientFactory;
        private readonly IMetricsPublisher metricsPublisher;

        private readonly ILogger<DeviceStateApiProvider> logger;

        /// <summary>
        /// Used for read responses only. The patch path never parses a response body as JSON.
        /// </summary>
        private readonly IJsonDeserializer jsonDeserializer;

        /// <summary>
        ///   Initializes a new instance of the <see cref="DeviceStateApiProvider" /> class.
        /// </summary>
        /// <param name="httpClientFactory">HTTP client factory.</param>
        /// <param name="logger">Logger</param>
        /// <param name="metricsPublisher">Metrics publisher</param>
        /// <param name="jsonDeserializer">Json deserializer</param>
        public DeviceStateApiProvider(IHttpClientFactory httpClientFactory, ILogger<DeviceStateApiProvider> logger, IMetricsPublisher metricsPublisher, IJsonDeserializer jsonDeserializer)
        {
            this.httpClientFactory = httpClientFactory;
            this.logger = logger;
            this.metricsPublisher = metricsPublisher;
            this.jsonDeserializer = jsonDeserializer;
        }

        /// <inheritdoc />
        public async Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyDevicesAsync(
            System.Guid tenantUuid,
            IReadOnlyList<System.Guid> deviceUuids,
            CancellationToken cancellationToken,
            params string[] segmentNames)
        {
            // Each public read requires a non-default tenant and at least one UUID. EnsureThat
            // throws on a violation rather than returning a failed Result.
            EnsureThat.Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();
            EnsureThat.Ensure.That(deviceUuids, nameof(deviceUuids)).IsNotNull();
            EnsureThat.Ensure.That(deviceUuids.Count, nameof(deviceUuids)).IsGt(0);

            // Device reads pass an empty channel list and null schemas, so GetDeviceStatesAsync
            // derives the schemas from the segment names.
            var apiResult =
                await GetDeviceStatesAsync(tenantUuid, deviceUuids, new List<System.Guid>(), null, segmentNames.ToList(), cancellationToken).ConfigureAwait(false);
            // The shared path only knows DeviceOrChannelNotFound, so here it is relabelled
            // DeviceNotFound and the value and reason are carried through. Any other failure is
            // returned unchanged.
            if (apiResult.IsFailure && apiResult.ErrorInfo.ErrorCode == ResultErrorCode.DeviceOrChannelNotFound)
            {
                return Result<IReadOnlyList<DeviceStateEntity>>.Fail(apiResult.Value,
                    new ErrorInformation(ResultErrorCode.DeviceNotFound, apiResult.ErrorInfo.Reason));
            }

            return apiResult;
        }

        /// <inheritdoc />
        public async Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyChannelsAsync(
            System.Guid tenantUuid,
            IReadOnlyList<System.Guid> channelUuids,
            CancellationToken cancellationToken,
            params string[] segmentNames)
        {
            EnsureThat.Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();
            EnsureThat.Ensure.That(channelUuids, nameof(channelUuids)).IsNotNull();
            EnsureThat.Ensure.That(channelUuids.Count, nameof(channelUuids)).IsGt(0);

            // Mirrors the device read with the two lists swapped. A not-found result becomes
            // ChannelNotFound.
            var apiResult =
                await GetDeviceStatesAsync(tenantUuid, new List<System.Guid>(), channelUuids, null, segmentNames.ToList(), cancellationToken).ConfigureAwait(false);
            if (apiResult.IsFailure && apiResult.ErrorInfo.ErrorCode == ResultErrorCode.DeviceOrChannelNotFound)
            {
                return Result<IReadOnlyList<DeviceStateEntity>>.Fail(apiResult.Value,
                    new ErrorInformation(ResultErrorCode.ChannelNotFound, apiResult.ErrorInfo.Reason));
            }

            return apiResult;
        }

        /// <inheritdoc />
        public async Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyDevicesByPublicSchemaAsync(
            System.Guid tenantUuid,
            IReadOnlyList<System.Guid> deviceUuids,
            CancellationToken cancellationToken,
            params string[] schemaNames)
        {
            EnsureThat.Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();
            EnsureThat.Ensure.That(deviceUuids, nameof(deviceUuids)).IsNotNull();
            EnsureThat.Ensure.That(deviceUuids.Count, nameof(deviceUuids)).IsGt(0);

            // Schema names go straight through with null segments. Because the parameter is
            // params, a call with no names gives an empty, non-null array, so no segment lookup
            // happens and the zero-schema branch sends one unfiltered request.
            var apiResult =
                await GetDeviceStatesAsync(tenantUuid, deviceUuids, new List<System.Guid>(), schemaNames, null, cancellationToken).ConfigureAwait(false);
            if (apiResult.IsFailure && apiResult.ErrorInfo.ErrorCode == ResultErrorCode.DeviceOrChannelNotFound)
            {
                return Result<IReadOnlyList<DeviceStateEntity>>.Fail(apiResult.Value,
                    new ErrorInformation(ResultErrorCode.DeviceNotFound, apiResult.ErrorInfo.Reason));
            }

            return apiResult;
        }

        /// <inheritdoc />
        public async Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyChannelsByPublicSchemaAsync(
            System.Guid tenantUuid,
            IReadOnlyList<System.Guid> channelUuids,
            CancellationToken cancellationToken,
            params string[] schemaNames)
        {
            EnsureThat.Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();
            EnsureThat.Ensure.That(channelUuids, nameof(channelUuids)).IsNotNull();
            EnsureThat.Ensure.That(channelUuids.Count, nameof(channelUuids)).IsGt(0);

            // Same as the device schema read, but with channel UUIDs and a ChannelNotFound
            // mapping.
            var apiResult =
                await GetDeviceStatesAsync(tenantUuid, new List<System.Guid>(), channelUuids, schemaNames, null, cancellationToken).ConfigureAwait(false);
            if (apiResult.IsFailure && apiResult.ErrorInfo.ErrorCode == ResultErrorCode.DeviceOrChannelNotFound)
            {
                return Result<IReadOnlyList<DeviceStateEntity>>.Fail(apiResult.Value,
                    new ErrorInformation(ResultErrorCode.ChannelNotFound, apiResult.ErrorInfo.Reason));
            }

            return apiResult;
        }

        /// <summary>
        /// Sends one PATCH containing a single PatchV1 entry for the device and returns Ok(true)
        /// only for 204 No Content. Any other 2xx code, any error code and any exception all
        /// produce a failed Result with the value false.
        /// </summary>
        public async Task<Result<bool>> PatchDevicesAsync(
            System.Guid tenantUuid,
            System.Guid deviceUuid,
            IReadOnlyList<DeviceStatePatchOperation> patchOperations,
            CancellationToken token)
        {
            // Validate input parameters
            EnsureThat.Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();
            EnsureThat.Ensure.That(deviceUuid, nameof(deviceUuid)).IsNotDefault();
            EnsureThat.Ensure.That(patchOperations, nameof(patchOperations)).IsNotNull();
            CollectionEnsureHelper.EnsureThatHasItems(patchOperations, nameof(patchOperations),
                op => op.WithMessage("Patch Devices : Received empty patch operation collection"));

            // Operations are converted eagerly with ToList, so serialization sees a concrete list
            // in the caller's order.
            var operations = patchOperations.Select(pOperation => ConvertToPatchOperationV1(pOperation)).ToList();
            PatchV1[] patchData = new[] { new PatchV1 { DeviceUuid = deviceUuid, Operations = operations } };

            // Created outside the try, so a failure here propagates as an exception instead of a
            // failed Result.
            HttpClient httpClient = httpClientFactory.CreateClient("DeviceStateApi");

            try
            {
                // Serialized with System.Text.Json, while reads use Newtonsoft.Json. Property
                // naming therefore follows each library's own defaults and attributes.
                var json = JsonSerializer.Serialize(patchData);

                using var request = new HttpRequestMessage(new HttpMethod("PATCH"), ResourcePathV2);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response;
                // The timer scope covers only SendAsync. Status handling and body reads fall
                // outside the measured time.
                using (this.metricsPublisher.StartNewTimer("device-state-patch-api-provider.timer"))
                {
                    response = await httpClient
                        .SendAsync(request, token)
                        .ConfigureAwait(false);
                }

                // Takes ownership of the response, so it is disposed on every exit from the try,
                // including the early returns below.
                using var patchResponse = response;

                // Counted for every response that arrives and tagged with the numeric status, for
                // example http-status-code:409.
                this.metricsPublisher.IncrementCounter(
                    "device-state-patch-api-provider.count",
                    tags: $"http-status-code:{(int)response.StatusCode}");

                if (!response.IsSuccessStatusCode)
                {
                    // Unlike the read path, patch failures are counted for client errors as well.
                    this.metricsPublisher.IncrementCounter(
                        "device-state-patch-api-provider.failure-count",
                        tags: $"http-status-code:{(int)response.StatusCode}");
                    return await GetErrorResultForPatchApiStatusCodeAsync(response).ConfigureAwait(false);
                }

                // If not 204 No Content, log error.
                if (response.StatusCode != System.Net.HttpStatusCode.NoContent)
                {
                    // A 2xx code other than 204, such as 200, has its body read and logged. It is
                    // then reported as Unknown, with the status in the reason.
                    var responseMessage = await ExtractResponseContentAsync(response).ConfigureAwait(false);
                    this.logger.LogError("Device State Patch API call returned unexpected status code: {StatusCode} for Device: {@deviceUuid} having {@responseMessage}", response.StatusCode, deviceUuid, responseMessage);
                    return Result<bool>.Fail(false, new ErrorInformation(ResultErrorCode.Unknown, $"Unexpected status code: {response.StatusCode}"));
                }

                this.logger.LogDebug("Device State Patch API call succeeded for device: {DeviceUuid}", deviceUuid);
                return Result<bool>.Ok(true);         
            }
            catch (System.Exception exception)
            {
                // Exceptions from serialization, the network or cancellation all land here.
                // failure-count is bumped without a status tag, and the Result carries no reason.
                metricsPublisher.IncrementCounter("device-state-patch-api-provider.failure-count");
                metricsPublisher.IncrementCounter("device-state-patch-api-provider.unhandled-exception-count");
                this.logger.LogError(exception, "Device State Patch API call failed with an exception for device: {@deviceUuid}", deviceUuid);
                return Result<bool>.Fail(false, new ErrorInformation(ResultErrorCode.Unknown));
            }

        }

        /// <summary>
        /// Op is the operation's ToString text. Path and value are copied as given.
        /// </summary>
        private static PatchOperationV1 ConvertToPatchOperationV1(DeviceStatePatchOperation operation)
            => new PatchOperationV1 { Op = operation.Operation.ToString(), Path = operation.Path, Value = operation.Value };

        /// <summary>
        /// Returns an empty string when there is no content, so callers can log the text or embed
        /// it as a reason without a null check.
        /// </summary>
        private static async Task<string> ExtractResponseContentAsync(HttpResponseMessage responseMessage)
        {
            string errorResponse = string.Empty;
            if (responseMessage.Content != null)
            {
                errorResponse = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            return errorResponse;
        }

        /// <summary>
        /// Shared read pipeline. The public callers always pass either deviceSchemas or
        /// segmentNames as null; when deviceSchemas is non-null, segmentNames is ignored.
        /// </summary>
        private async Task<Result<IReadOnlyList<DeviceStateEntity>>> GetDeviceStatesAsync(
            System.Guid tenantUuid,
            IReadOnlyList<System.Guid> deviceUuids,
            IReadOnlyList<System.Guid> channelUuids,
            IReadOnlyCollection<string> deviceSchemas,
            List<string> segmentNames,
            CancellationToken cancellationToken)

        {
            // Stays empty until the end, so every early failure below returns an empty list as its
            // value.
            var deviceStateEntities = new List<DeviceStateEntity>();
            var deviceAndChannelCount = deviceUuids.Count + channelUuids.Count;
            // Example: 60 devices and 50 channels give 110, which exceeds 100 and fails with
            // DeviceStateEntitiesLimitExceeded without any HTTP call. Exactly 100 is allowed.
            if (deviceAndChannelCount > MaxEntitiesAllowed)
            {
                logger.LogError("Device State was not called as the total number of entities was greater than the accepted limit. Accepted Limit: {MaxEntitiesAllowed}, Actual: {deviceAndChannelCount}", MaxEntitiesAllowed, deviceAndChannelCount);
                return Result<IReadOnlyList<DeviceStateEntity>>.Fail(deviceStateEntities,
                    new ErrorInformation(ResultErrorCode.DeviceStateEntitiesLimitExceeded, "Device State Entities limit exceeded."));
            }

            var httpClient = httpClientFactory.CreateClient("DeviceStateApi");

            // Only the segment-based callers reach this branch, and the schema list comes from the
            // segment helper.
            if (deviceSchemas == null)
            {
                deviceSchemas = DeviceStateSegmentHelper.GetSchemasForSegments(segmentNames);
            }

            // Accumulates devices across batches, keyed by UUID, so an entity returned by several
            // schema batches ends up as one entry.
            var deviceDictionary = new Dictionary<Guid, Device>();
            // With no schemas, one request is sent with a null schema list, and the loop below
            // then runs zero times.
            if (deviceSchemas.Count == 0)
            {
                var entities =
                    await GetDeviceStatesForSchemaBatchAsync(tenantUuid, httpClient, deviceUuids, channelUuids, cancellationToken).ConfigureAwait(false);
                if (entities.IsFailure)
                {
                    return Result<IReadOnlyList<DeviceStateEntity>>.Fail(deviceStateEntities, entities.ErrorInfo);
                }

                MergeDeviceStateDictionaries(deviceDictionary, entities.Value);
            }

            // Batches hold up to ten schemas. With 12 schemas, i takes the values 0 and 10, giving
            // batches of 10 and 2. Any failed batch aborts the whole read and discards the earlier
            // batches.
            for (int i = 0; i < deviceSchemas.Count; i += MaxSchemasAllowed)
            {
                var schemasBatch = deviceSchemas.Skip(i).Take(MaxSchemasAllowed).ToList();

                var entities =
                    await GetDeviceStatesForSchemaBatchAsync(tenantUuid, httpClient, deviceUuids, channelUuids, cancellationToken, schemasBatch).ConfigureAwait(false);
                if (entities.IsFailure)
                {
                    return Result<IReadOnlyList<DeviceStateEntity>>.Fail(deviceStateEntities, entities.ErrorInfo);
                }

                MergeDeviceStateDictionaries(deviceDictionary, entities.Value);
            }

            // Conversion happens only after every batch has been merged, so each returned entity
            // reflects all schemas fetched. Output order follows the dictionary's enumeration.
            foreach (var dsr in deviceDictionary.Values)
            {
                var deviceState = dsr.GetDsmDeviceStateEntity();
                logger.LogDebug("Device State Entity : {@DeviceStateEntity}", deviceState);

                deviceStateEntities.Add(deviceState);
            }

            return Result<IReadOnlyList<DeviceStateEntity>>.Ok(deviceStateEntities);
        }

        /// <summary>
        /// Performs one POST for the given schema batch, or for no schema filter when deviceSchemas
        /// is null, and returns the response items keyed by UUID.
        /// </summary>
        private async Task<Result<Dictionary<Guid, Device>>> GetDeviceStatesForSchemaBatchAsync(
            System.Guid tenantUuid,
            HttpClient httpClient,
            IReadOnlyList<System.Guid> deviceUuids,
            IReadOnlyList<System.Guid> channelUuids,
            CancellationToken canellationToken,
            List<string> deviceSchemas = null)
        {
            try
            {
                var deviceState = new DeviceStateRequest
                {
                    DeviceUuids = deviceUuids,
                    ChannelUuids = channelUuids,
                    DeviceSchemas = deviceSchemas,
                };
                // Uses Newtonsoft.Json here, unlike the patch path's System.Text.Json.
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(deviceState);
                using var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage httpResponse;
                using (this.metricsPublisher.StartNewTimer("device-state-api-provider.timer"))
                {
                    httpResponse = await httpClient
                        .PostAsync(DeviceStateUrl, content, canellationToken)
                        .ConfigureAwait(false);
                }

                // Disposes the response when the method exits, including after the error-result
                // read.
                using var batchResponse = httpResponse;

                this.metricsPublisher.IncrementCounter(
                    "device-state-api-provider.count",
                    tags: $"http-status-code:{(int)httpResponse.StatusCode}");

                if (!httpResponse.IsSuccessStatusCode)
                {
                    // Responses in the ClientErrors category are left out of failure-count, while
                    // other non-success codes are counted. All of them are still logged and mapped
                    // below.
                    if (httpResponse.StatusCode.Category() is not (HttpStatusCodeCategory.ClientErrors))
                    {
                        this.metricsPublisher.IncrementCounter(
                            "device-state-api-provider.failure-count",
                            tags: $"http-status-code:{(int)httpResponse.StatusCode}");
                    }

                    this.logger.LogError(
                        "Device State API call failed. Tenant: {tenantUuid}, Devices: {@deviceUuids}, Channels: {@channelUuids}, Schemas: {@deviceSchemas}",
                        tenantUuid,
                        deviceUuids,
                        channelUuids,
                        deviceSchemas);
                    return await GetErrorResultForStatusCodeAsync(httpResponse).ConfigureAwait(false);
                }

                // The body read uses the same token, so a cancellation during deserialization ends
                // in the catch block as Unknown.
                var responseMessage = await jsonDeserializer.DeserializeAsync<DeviceStateResponse>(httpResponse.Content, cancellationToken: canellationToken).ConfigureAwait(false);

                // An unknown entity, or a successful response with zero items, is reported as
                // DeviceOrChannelNotFound, the same code a 404 produces.
                if (!responseMessage.IsEntityKnown || responseMessage.ItemsCount == 0)
                {
                    return Result<Dictionary<Guid, Device>>.Fail(new Dictionary<Guid, Device>(),
                        new ErrorInformation(ResultErrorCode.DeviceOrChannelNotFound));
                }

                // ToDictionary throws on a repeated Uuid. That exception is caught below and
                // becomes an Unknown failure.
                return Result<Dictionary<Guid, Device>>.Ok(responseMessage.Items.ToDictionary(x => x.Uuid));                
            }
            catch (System.Exception exception)
            {
                // Exception path: counters are bumped without a status tag, and an empty
                // dictionary with Unknown is returned, so the caller aborts the read.
                metricsPublisher.IncrementCounter("device-state-api-provider.failure-count");
                metricsPublisher.IncrementCounter("device-state-api-provider.unhandled-exception-count");
                this.logger.LogError(
                    exception,
                    "Device State API call failed. Tenant: {tenantUuid}, Devices: {@deviceUuids}, Channels: {@channelUuids}, Schemas: {@deviceSchemas}",
                    tenantUuid,
                    deviceUuids,
                    channelUuids,
                    deviceSchemas);
                return Result<Dictionary<Guid, Device>>.Fail(new Dictionary<Guid, Device>(), new ErrorInformation(ResultErrorCode.Unknown));
            }                               
        }

        /// <summary>
        /// The first sighting of a UUID inserts the new Device object. Later sightings are merged
        /// into the stored object through MapDeviceFrom, so the object from the earliest batch is
        /// the one kept and updated.
        /// </summary>
        private void MergeDeviceStateDictionaries(Dictionary<Guid, Device> targetDeviceStates, Dictionary<Guid, Device> newDeviceStates)
        {
            foreach (var uuid in newDeviceStates.Keys)
            {
                if (!targetDeviceStates.ContainsKey(uuid))
                {
                    targetDeviceStates.Add(uuid, newDeviceStates[uuid]);
                }
                else
                {
                    targetDeviceStates[uuid].MapDeviceFrom(newDeviceStates[uuid]);
                }
            }
        }

        /// <summary>
        /// Logs the body when there is one, then maps 400 to BadRequest, 404 to
        /// DeviceOrChannelNotFound and any other code to Unknown. No reason text is attached to the
        /// error.
        /// </summary>
        private async Task<Result<Dictionary<Guid, Device>>> GetErrorResultForStatusCodeAsync(HttpResponseMessage responseMessage)
        {
            if (responseMessage.Content != null)
            {
                var responseContent = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                this.logger.LogError("Device State API call failed with the status code: {StatusCode}, and response: {ResponseContent}", responseMessage.StatusCode, responseContent);
            }

            switch (responseMessage.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    return Result<Dictionary<Guid, Device>>.Fail(new Dictionary<Guid, Device>(), new ErrorInformation(ResultErrorCode.BadRequest));
                case HttpStatusCode.NotFound:
                    return Result<Dictionary<Guid, Device>>.Fail(new Dictionary<Guid, Device>(), new ErrorInformation(ResultErrorCode.DeviceOrChannelNotFound));
                default:
                    return Result<Dictionary<Guid, Device>>.Fail(new Dictionary<Guid, Device>(), new ErrorInformation(ResultErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Unlike the read mapping, every branch keeps the response body as the error reason, and
        /// 404 maps directly to DeviceNotFound.
        /// </summary>
        private async Task<Result<bool>> GetErrorResultForPatchApiStatusCodeAsync(HttpResponseMessage responseMessage)
        {                     
            var responseContent = await ExtractResponseContentAsync(responseMessage).ConfigureAwait(false);

            ErrorInformation errorInformation = null;

            switch (responseMessage.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    // Error specific to requested device
                    errorInformation = new ErrorInformation(ResultErrorCode.BadRequest, responseContent);
                    break;
                case HttpStatusCode.NotFound:
                    errorInformation = new ErrorInformation(ResultErrorCode.DeviceNotFound, responseContent);
                    break;

                case HttpStatusCode.Conflict:
                    errorInformation = new ErrorInformation(ResultErrorCode.Conflict, responseContent);
                    break;

                case HttpStatusCode.ServiceUnavailable:
                    errorInformation = new ErrorInformation(ResultErrorCode.ServiceUnavailable, responseContent);
                    break;

                case HttpStatusCode.GatewayTimeout:
                    errorInformation = new ErrorInformation(ResultErrorCode.GatewayTimeout, responseContent);
                    break;
                
                case HttpStatusCode.InternalServerError:
                    errorInformation = new ErrorInformation(ResultErrorCode.InternalServerError, responseContent);
                    break;

                // Any other non-success code, for example 401 or 429, becomes Unknown.
                default:
                    errorInformation = new ErrorInformation(ResultErrorCode.Unknown, responseContent);
                    break;
            }
            return Result<bool>.Fail(false, errorInformation);
        }
    }
}
