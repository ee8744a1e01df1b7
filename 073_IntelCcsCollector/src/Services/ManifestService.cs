/*
 * Sends a device manifest JSON to a per-device endpoint and reduces the reply to a single success
 * flag. UploadManifestAsync reads the device id from the manifest's system.id.device path, posts
 * the same text through PostManifestAsync, and then asks the execution scheduler to move the next
 * run date forward. Any exception is caught there, logged with the manifest, and turned into
 * false. The schedule then moves forward only when a stored test flag is set.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.ClientCollector.Core;
using Intel.Ccs.Collector.Interfaces;
using Intel.Ccs.Collector.Models;
using Intel.Ccs.Collector.Utils;
using Settings = Intel.Ccs.Client.Abstractions.Settings;

namespace Intel.Ccs.Collector.Services
{
    internal class ManifestService : IManifestService
    {
        private readonly IService _service;
        private readonly ILogger _logger;
        private readonly IExecutionScheduler _executionScheduler;
        private readonly IStorage _storage;

        /// <summary>
        /// Storage key of a boolean flag, read as false when absent, that lets a failed upload
        /// still move the schedule forward.
        /// </summary>
        private const string IgnorePostManifestFailureKey = "IgnorePostManifestFailure";
        private const string ApplicationJson = "application/json";

        public ManifestService(IService service, ILogger logger, IExecutionScheduler executionScheduler, IStorage storage)
        {
            _service = service ?? throw new ArgumentNullException(nameof(service));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _executionScheduler = executionScheduler ?? throw new ArgumentNullException(nameof(executionScheduler));
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        /// <summary>
        /// Null arguments raise ArgumentException before any work; later failures become a false
        /// result instead of an exception.
        /// </summary>
        public async Task<bool> UploadManifestAsync(IModuleArgs moduleArgs, ManifestResponse manifestResponse, Settings moduleSettings)
        {
            if (moduleArgs == null)
            {
                throw new ArgumentException("ModuleArgs cannot be null", nameof(moduleArgs));
            }
            if (manifestResponse == null)
            {
                throw new ArgumentException("Value cannot be null.", nameof(manifestResponse));
            }
            if (moduleSettings == null)
            {
                throw new ArgumentException("Value cannot be null.", nameof(moduleSettings));
            }

            // The content wraps the raw manifest text, and the using block disposes it after both
            // the success and failure paths.
            using (var content = new StringContent(manifestResponse.ManifestString, Encoding.UTF8, ApplicationJson))
            {
                try
                {
                    // Malformed JSON, a missing system, id or device property, or a device value
                    // that is not a string throws here, so nothing is posted and the catch returns
                    // false.
                    var jsonData = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(manifestResponse.ManifestString);
                    var deviceId = jsonData.GetProperty("system").GetProperty("id").GetProperty("device").GetString();

                    var manifestEndpoint = $"api/v3/devices/{deviceId}/manifests";
                    _logger.LogMessage(LogLevel.Information, $"Sending payload to {moduleArgs.TargetApi}{manifestEndpoint}", nameof(UploadManifestAsync));

                    var manifestResult = await PostManifestAsync(manifestEndpoint, content, moduleSettings);

                    // Reached whenever the post returns without throwing, so the schedule moves
                    // forward even when manifestResult is false.
                    _executionScheduler.SaveNextExecTime(moduleArgs.IsForcedExecution);
                    return manifestResult;
                }
                catch (Exception ex)
                {
                    _logger.LogMessage(LogLevel.Information, "Could not post manifest, check the path.", nameof(UploadManifestAsync));

                    // Only this flag lets a failed attempt move the next run date; without it the
                    // stored date stays as it was.
                    var ignorePostManifestFailure = _storage.GetStorageValue(IgnorePostManifestFailureKey, false);
                    if (ignorePostManifestFailure)
                    {
                        _logger.LogMessage(LogLevel.Information, "Test mode IgnorePostManifestFailure property is set.", nameof(UploadManifestAsync));
                        _executionScheduler.SaveNextExecTime(moduleArgs.IsForcedExecution);
                    }

                    _logger.LogMessage(LogLevel.Error, "Exception details:", nameof(UploadManifestAsync));
                    _logger.LogMessage(LogLevel.Error, ex.ToString(), nameof(UploadManifestAsync));

                    _logger.LogMessage(LogLevel.Information, manifestResponse.ManifestString, nameof(UploadManifestAsync));

                    return false;
                }
            }
        }

        /// <summary>
        /// These checks throw, and the caller's catch converts that into false.
        /// </summary>
        private async Task<bool> PostManifestAsync(string manifestEndpoint, HttpContent content, Settings moduleSettings)
        {
            if (string.IsNullOrEmpty(manifestEndpoint))
            {
                throw new ArgumentException("Value cannot be null or Empty", nameof(manifestEndpoint));
            }

            if (content == null)
            {
                throw new ArgumentException("HttpContent cannot be null.", nameof(content));
            }

            var httpResponse = await _service.PostAsync(manifestEndpoint, content);

            _logger.LogMessage(LogLevel.Information, $"Response Code: {httpResponse.ReasonPhrase}\nResponse Reason: {httpResponse.StatusCode}", nameof(PostManifestAsync));

            // TryGetValues returns false when the request-id header is absent; only its first
            // value is logged.
            if (httpResponse.Headers.TryGetValues("x-amzn-RequestId", out var requestIds))
            {
                var firstRequestId = requestIds.FirstOrDefault();
                _logger.LogMessage(LogLevel.Information, $"X-Request-Id: {firstRequestId}", nameof(PostManifestAsync));
            }
            else
            {
                _logger.LogMessage(LogLevel.Information, "X-Request-Id header not found", nameof(PostManifestAsync));
            }

            // Read before the status check because both branches parse the body.
            var responseData = await httpResponse.Content.ReadAsStringAsync();

            if (!httpResponse.IsSuccessStatusCode)
            {
                // A JSON null body gives a null object, which the null-conditional reads handle;
                // an empty or non-JSON body throws, and UploadManifestAsync catches it.
                var errorResponse = System.Text.Json.JsonSerializer.Deserialize<ErrorResponse>(responseData);
                _logger.LogMessage(LogLevel.Error, $"Failed to upload manifest. Status Code: {httpResponse.StatusCode}", nameof(PostManifestAsync));
                _logger.LogMessage(LogLevel.Error, $"Error Message: {errorResponse?.Message}", nameof(PostManifestAsync));

                if (errorResponse?.Errors != null)
                {
                    foreach (var error in errorResponse.Errors)
                    {
                        _logger.LogMessage(LogLevel.Information, $"Error Code: {error?.Code}", nameof(PostManifestAsync));
                        _logger.LogMessage(LogLevel.Information, $"Error Detail: {error?.Detail}", nameof(PostManifestAsync));
                    }
                }

                return false;
            }

            var response = System.Text.Json.JsonSerializer.Deserialize<ManifestUploadResponse>(responseData);

            _logger.LogMessage(LogLevel.Warning, "Manifest UUID: " + response.Uuid, nameof(PostManifestAsync));

            // Starts true and can only turn false; the loop keeps running so every feature is
            // still logged.
            var uploadResult = true;
            foreach (var featureInResponse in response.Features)
            {
                _logger.LogMessage(LogLevel.Warning, "Feature: " + featureInResponse.Name, nameof(PostManifestAsync));
                _logger.LogMessage(LogLevel.Warning, $"Validated: {featureInResponse.Validated}", nameof(PostManifestAsync));
                _logger.LogMessage(LogLevel.Warning, $"Uploaded: {featureInResponse.Uploaded}", nameof(PostManifestAsync));

                // A feature counts as enabled only if the settings hold an entry with the same
                // name and Enabled set. Example: features A and B both come back not uploaded, and
                // only A is enabled, so the result is false; if only B failed, the result stays
                // true.
                var isFeatureEnabled = moduleSettings.FeaturesSettings.Any(featureInSettings => featureInSettings.Name == featureInResponse.Name && featureInSettings.Enabled);

                if (!featureInResponse.Uploaded && isFeatureEnabled)
                {
                    uploadResult = false;
                }

                if (!string.IsNullOrEmpty(featureInResponse.Error))
                {
                    _logger.LogMessage(LogLevel.Error, "Error: " + featureInResponse.Error, nameof(PostManifestAsync));
                }
            }

            return uploadResult;
        }
    }
}
