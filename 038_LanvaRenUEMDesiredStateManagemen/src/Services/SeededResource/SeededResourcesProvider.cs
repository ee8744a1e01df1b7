/*
 * Fetches the seeded resources for one device type from the UEM API and returns them grouped by
 * resource type inside a Result. The public method checks its arguments and passes them to the
 * implementation. The implementation sends the GET, records a timer and a call counter, and then
 * either deserializes a 200 body or hands the response to the error handler. The error handler
 * throws for responses outside the 4xx range and maps 4xx codes to result error codes. It turns
 * one specific 404 error code into an empty successful result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Client;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Exception;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.Telemetry;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Services.SeededResource
{
    using SeededResource = LanvaRen.UEM.DesiredStateManagement.Entity.SeededResource;

    public class SeededResourcesProvider : ISeededResourcesProvider
    {
        /// <summary>
        /// Filled in with the device type and a comma-joined list of resource types, both inserted
        /// as given with no URL encoding.
        /// </summary>
        private const string MdmSeededResourceApiUrl = "api/mdm/seededResources/deviceType/{0}?resourcetypes={1}";
        /// <summary>
        /// A 404 whose body carries this error code is treated as an unsupported device type and
        /// answered with an empty success instead of a failure.
        /// </summary>
        public const int UnsupportedDeviceTypeApiErrorCode = 7094;
        private readonly IHttpClientFactory clientFactory;
        private readonly IMetricsPublisher metricsPublisher;
        private readonly ILogger<SeededResourcesProvider> logger;
        private readonly IJsonDeserializer jsonDeserializer;

        public SeededResourcesProvider(
            IHttpClientFactory clientFactory,
            IMetricsPublisher metricsPublisher,
            ILogger<SeededResourcesProvider> logger,
            IJsonDeserializer jsonDeserializer)
        {
            this.clientFactory = clientFactory;
            this.metricsPublisher = metricsPublisher;
            this.logger = logger;
            this.jsonDeserializer = jsonDeserializer;
        }

        /// <summary>
        /// Rejects a null, empty or whitespace device type and an empty resource type list before
        /// any request is made; resourceTypes itself must be non-null because its Count is read
        /// directly.
        /// </summary>
        public async Task<Result<Dictionary<ResourceType, List<SeededResource>>>> GetSeededResourcesAsync(string deviceType, IReadOnlyList<string> resourceTypes, CancellationToken cancellationToken)
        {
            Ensure.That(deviceType, nameof(deviceType)).IsNotNullOrWhiteSpace();
            Ensure.That(resourceTypes.Count, nameof(resourceTypes)).IsGt(0);
            return await GetSeededResourcesImplAsync(deviceType, resourceTypes, cancellationToken).ConfigureAwait(false);
        }

        private async Task<Result<Dictionary<ResourceType, List<SeededResource>>>> GetSeededResourcesImplAsync(string deviceType, IReadOnlyList<string> resourceTypes, CancellationToken cancellationToken)
        {
            // Stays empty on every failure path, so failed results carry an empty dictionary
            // rather than null.
            var seededResourceList = new Dictionary<ResourceType, List<SeededResource>>();
            // Joins in caller order, so ["b", "a"] becomes "b,a"; the empty-string branch is
            // unreachable through the public method, which requires at least one type.
            string? resourceTypesCombined = resourceTypes?.Count > 0 ? string.Join(",", resourceTypes) : string.Empty;

            HttpResponseMessage response;
            // The timer covers the request, the status handling and the deserialization, since all
            // of them run inside this block.
            using (metricsPublisher.StartNewTimer("seeded-resources-api-provider.timer"))
            {
                var client = clientFactory.CreateClient("UemApi");
                response = await client.GetAsync(string.Format(MdmSeededResourceApiUrl, deviceType, resourceTypesCombined), cancellationToken).ConfigureAwait(false);
                // Disposes the response when the block ends, after the error handler or the
                // deserializer has read its content.
                using var responseScope = response;
                // Resource types are sorted and joined with ", " so the tag is the same whatever
                // order the caller used; ["b", "a"] gives resource-types:a, b.
                var tags = $"http-status-code:{(int)response.StatusCode}," +
                    $"device-type:{deviceType}," +
                    $"resource-types:{string.Join(", ", resourceTypes.OrderBy(x => x))}";
                metricsPublisher.IncrementCounter("seeded-resources-api-provider.count", 1, 1, tags);

                // Every non-2xx response, including 3xx and 5xx, goes to the handler, which either
                // throws or returns a result.
                if (!response.IsSuccessStatusCode)
                {
                    return await HandleGetSeededResourcesErrorResponseAsync(response, deviceType, seededResourceList, tags, cancellationToken).ConfigureAwait(false);
                }

                // A 2xx other than 200, such as 204, is reported as an Unknown failure and its
                // body is not read.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return Result<Dictionary<ResourceType, List<SeededResource>>> .Fail(
                    seededResourceList,
                    new ErrorInformation(ResultErrorCode.Unknown, $"Unexpected response code {response.StatusCode} while fetching seeded resource for the device type - {deviceType}."));
                }

                try
                {
                    var serializerOptions = new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true,
                        Converters =
                        {
                            new SeededResourceStjJsonConverter()
                        }
                    };
                    // Newtonsoft.Json settings and System.Text.Json options each get their own
                    // SeededResource converter; both are handed to the deserializer, which picks
                    // what it uses.
                    var serializerSettings = new JsonSerializerSettings
                    {
                        Converters =
                        {
                            new SeededResourceJsonConverter()
                        }
                    };
                    seededResourceList = await jsonDeserializer.DeserializeAsync<Dictionary<ResourceType, List<SeededResource>>>(response.Content, serializerSettings, serializerOptions, cancellationToken).ConfigureAwait(false);

                    return Result<Dictionary<ResourceType, List<SeededResource>>>.Ok(seededResourceList);
                }
                catch (System.Exception ex)
                {
                    // Only the exception message is logged; the failure returned below still
                    // carries the empty dictionary because the assignment did not complete.
                    logger.LogWarning("Error while deserializing JSON response : {Message}.", ex.Message);
                    return Result<Dictionary<ResourceType, List<SeededResource>>>.Fail(
                        seededResourceList,
                        new ErrorInformation(ResultErrorCode.Unknown, $"Error occurred while processing seeded resources API response for device type - {deviceType}."));
                }
            }
        }

        private async Task<Result<Dictionary<ResourceType, List<SeededResource>>>> HandleGetSeededResourcesErrorResponseAsync(HttpResponseMessage response, string deviceType, Dictionary<ResourceType, List<SeededResource>> seededResourceList, string tags, CancellationToken cancellationToken)
        {
            // Anything outside the 4xx category is counted as a failure and raised as an exception
            // carrying the status code and raw body instead of being returned as a result.
            if (response.StatusCode.Category() != HttpStatusCodeCategory.ClientErrors)
            {
                metricsPublisher.IncrementCounter("seeded-resources-api-provider.failure-count", 1, 1, tags);
                var code = (int)response.StatusCode;
                var errorContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new UemApiErrorException(code, errorContent);
            }

            ErrorInformation errorInfo;

            if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                errorInfo = new ErrorInformation(ResultErrorCode.BadRequest, "");
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                // The 404 body is read as an error model so its numeric error code can be compared
                // with the unsupported-device-type code.
                var errorResult = await jsonDeserializer.DeserializeAsync<BaseExceptionModel>(response.Content, null, null, cancellationToken).ConfigureAwait(false);
                if (errorResult.ErrorCode == UnsupportedDeviceTypeApiErrorCode)
                {
                    logger.LogInformation("Unsupported device type '{DeviceType}', returning empty seeded resources.", deviceType);
                    // Returns success with the empty dictionary and skips the error log below.
                    return Result<Dictionary<ResourceType, List<SeededResource>>>.Ok(seededResourceList);
                }
                else
                {
                    errorInfo = new ErrorInformation(ResultErrorCode.SeededResourceNotFound, "");
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                errorInfo = new ErrorInformation(ResultErrorCode.Unauthorized, "");
            }
            else
            {
                // Covers every other 4xx code, such as 409 or 429.
                errorInfo = new ErrorInformation(ResultErrorCode.Unknown, $"Unexpected response code {response.StatusCode} while fetching seeded resource for the device type {deviceType}.");
            }

            // All client errors mapped above reach this point, and the raw body is logged with the
            // device type before the failure is returned.
            var errorResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            logger.LogError("Received error response {ErrorResponse} while calling Seeded Resources API for device type {DeviceType}.", errorResponse, deviceType);
            return Result<Dictionary<ResourceType, List<SeededResource>>>.Fail(seededResourceList, errorInfo);
        }
    }
}
