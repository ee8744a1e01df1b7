/*
 * Produces AMT discovery data for the local device from a collector manifest. GetAsync runs under
 * the semaphore wrapper, fetches the manifest, and extracts the AMT configuration with
 * GetDiscoveryInformation; when extraction fails, LogCollectorStatus reports collector errors
 * found in the same manifest. GetJsonAsync serializes the resulting Discovery. Failures are
 * reported through Success and the logger rather than thrown.
 */
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Wrappers;
using Intel.Ccs.ClientCollector.Core;

namespace Intel.Ccs.Client.Discovery
{
    internal class ClientDiscovery : IClientDiscovery
    {
        private readonly ILogger _logger;
        private readonly IJsonSerializerWrapper _jsonSerializer;
        private readonly IManifestService _manifestService;
        private readonly ISemaphoreSlimWrapper _semaphoreSlimWrapper;

        public ClientDiscovery(ILogger logger, IJsonSerializerWrapper jsonSerializer,
            IManifestService manifestService,
            ISemaphoreSlimWrapper semaphoreSlimWrapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _jsonSerializer = jsonSerializer ?? throw new ArgumentNullException(nameof(jsonSerializer));
            _manifestService = manifestService ?? throw new ArgumentNullException(nameof(manifestService));
            _semaphoreSlimWrapper = semaphoreSlimWrapper ?? throw new ArgumentNullException(nameof(semaphoreSlimWrapper));
        }


        /// <summary>
        /// Only data.Data is serialized, so the JSON holds the Discovery object without the Success
        /// flag. An empty string is the only failure signal.
        /// </summary>
        public async Task<string> GetJsonAsync(CancellationToken cancellationToken = default)
        {
            var data = await GetAsync(cancellationToken);
            
            if (!data.Success)
            {
                _logger.LogMessage(LogLevel.Error,
                "An error occurred while retrieving the discovery data. Check the logs for additional information.");
                
                return String.Empty;
            }
            
            return _jsonSerializer.Serialize(data.Data);
        }
        

        public async Task<ClientDiscoveryResult> GetAsync(CancellationToken cancellationToken = default)
        {
            // The wait sits outside the try, so a cancelled wait, which acquires nothing, never
            // reaches the finally and never releases a slot it did not take.
            await _semaphoreSlimWrapper.WaitAsync(cancellationToken);
            try
            {
                _logger.LogMessage(LogLevel.Debug, "Starting client discovery execution.");

                var manifest = _manifestService.GetManifest();
                if (!manifest.Success)
                {
                    _logger.LogMessage(LogLevel.Error, manifest.Message);
                    return new ClientDiscoveryResult(false, null);
                }

                _logger.LogMessage(LogLevel.Debug, manifest.Message);
                var ret = GetDiscoveryInformation(manifest.ManifestString);
                // Only a failed extraction triggers the status scan, which parses the same
                // manifest string a second time.
                if (!ret.Success)
                {
                    LogCollectorStatus(manifest.ManifestString);
                }

                _logger.LogMessage(LogLevel.Debug, "Finished client discovery execution.");
                return ret;
            }
            catch (Exception ex)
            {
                // Any exception, including the ArgumentNullException the helpers throw for an
                // empty manifest, becomes a failed result; the stack trace is logged only at
                // Debug.
                _logger.LogMessage(LogLevel.Error, ex.Message);
                _logger.LogMessage(LogLevel.Debug, ex.StackTrace);
                return new ClientDiscoveryResult(false, null);
            }
            finally
            {
                _semaphoreSlimWrapper.Release();
            }
        }
        
        /// <summary>
        /// Reads the optional _status.collector array and logs one warning per entry. A missing
        /// status or collector list is logged at Debug and otherwise ignored.
        /// </summary>
        private void LogCollectorStatus(string manifestResult)
        {
            if (string.IsNullOrEmpty(manifestResult))
            {
                _logger.LogMessage(LogLevel.Error, "Manifest value cannot be null or empty");
                throw new ArgumentNullException(nameof(manifestResult));
            }

            var data = _jsonSerializer.Deserialize<CollectorStatusModel>(manifestResult);
            if (data.Status?.Collector == null)
            {
                _logger.LogMessage(LogLevel.Debug,
                    "The Json object 'status' is absent from the collected manifest or there are no status for collector.");
                return;
            }

            foreach (var collector in data.Status.Collector)
            {
                _logger.LogMessage(LogLevel.Warning,
                    $"An error with code {collector.Code} and summary '{collector.Summary}' was received from the data collector.");
            }
        }
        
        /// <summary>
        /// Each step has its own outcome: a missing AMT property is a failure, a null AMT value is
        /// a success, a missing Configuration is a failure, and otherwise Configuration is mapped
        /// to AmtResult.
        /// </summary>
        private ClientDiscoveryResult GetDiscoveryInformation(string manifestResult)
        {
            if (string.IsNullOrEmpty(manifestResult))
            {
                _logger.LogMessage(LogLevel.Error, "Manifest value cannot be null or empty");
                throw new ArgumentNullException(nameof(manifestResult));
            }

            var manifest = _jsonSerializer.Deserialize<JsonElement>(manifestResult);
            // TryGetProperty matches one property whose name is literally
            // Platform.Manageability.AMT, not a nested path. It throws InvalidOperationException
            // when the root is not an object, which GetAsync catches.
            if (!manifest.TryGetProperty("Platform.Manageability.AMT", out var amtConfigurationJson))
            {
                _logger.LogMessage(LogLevel.Error,
                    "The JSON object 'Platform.Manageability.AMT' is absent from the collected manifest JSON data.");
                return new ClientDiscoveryResult(false, null);
            }

            if (amtConfigurationJson.ValueKind == JsonValueKind.Null)
            {
                _logger.LogMessage(LogLevel.Information,
                    "The JSON object 'Platform.Manageability.AMT' is null in the collected manifest JSON data.");

                // A null AMT entry is treated as a device without AMT, so callers get Success true
                // with all four flags false.
                return new ClientDiscoveryResult(true,
                    new Discovery(new AmtResult(false, false, false, false)));
            }

            if (!amtConfigurationJson.TryGetProperty("Configuration", out var amtResultJson))
            {
                _logger.LogMessage(LogLevel.Error,
                    "The 'Configuration' JSON object is missing within the 'Platform.Manageability.AMT' JSON structure of the collected manifest.");
                return new ClientDiscoveryResult(false, null);
            }

            // The Configuration element is turned back into text so it can be logged and then
            // deserialized into AmtResult.
            var amtResult = _jsonSerializer.Serialize(amtResultJson);
            _logger.LogMessage(LogLevel.Debug, "AMT Configuration");
            _logger.LogMessage(LogLevel.Debug, amtResult);

            var result = _jsonSerializer.Deserialize<AmtResult>(amtResult);
            // A null result counts as a format failure, which in turn makes GetAsync log the
            // collector status.
            if (result == null)
            {
                _logger.LogMessage(LogLevel.Error,
                    "The AMT configuration collected does not conform to the expected format. Consult the logs to review the retrieved JSON data.");
                return new ClientDiscoveryResult(false, null);
            }

            return new ClientDiscoveryResult(true, new Discovery(result));
        }
    }
}
