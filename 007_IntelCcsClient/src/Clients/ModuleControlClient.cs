/*
 * Fetches a device's client library settings and a module's settings as JSON through the injected
 * service, and deserializes them with the serializer wrapper. Each public method checks its
 * arguments synchronously, so a null id throws at the call itself rather than inside the returned
 * task. The method then returns a local async function that performs the GET. A non-success status
 * or any exception is logged and reported as (false, null) instead of being thrown.
 * ModuleControlClientFactory builds instances, pairing its shared logger and serializer with a
 * caller-supplied service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Settings;
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Clients
{
    internal class ModuleControlClient : IModuleControlClient
    {
        private readonly ILogger _logger;
        private readonly IJsonSerializerWrapper _jsonSerializerWrapper;
        /// <summary>
        /// Issues the relative GET requests; it is fixed for the lifetime of this client.
        /// </summary>
        private readonly IService _service;

        public ModuleControlClient(ILogger logger, IJsonSerializerWrapper jsonSerializerWrapper, IService service)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _jsonSerializerWrapper = jsonSerializerWrapper ?? throw new ArgumentNullException(nameof(jsonSerializerWrapper));
            _service = service ?? throw new ArgumentNullException(nameof(service));
        }

        /// <summary>
        /// Callers must test the success flag before using the settings, because every failure path
        /// returns null settings.
        /// </summary>
        public Task<(bool success, ClientSettingsDto clientSettings)> GetClientSettingsAsync(string deviceId, CancellationToken cancellationToken = default)
        {
            if (deviceId == null)
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            // The local function captures deviceId and cancellationToken, which keeps the null
            // check above eager while the HTTP work stays asynchronous.
            return GetClientSettingsInternalAsync();

            async Task<(bool success, ClientSettingsDto clientSettings)> GetClientSettingsInternalAsync()
            {
                try
                {
                    // For example, deviceId "d1" gives
                    // "api/v2/devices/d1/client_library_settings", a path relative to whatever
                    // base the service applies.
                    var requestUri = "api/v2/devices/" + deviceId + "/client_library_settings";

                    // The response is disposed when the local function exits, after its body has
                    // been read on both the success and failure paths.
                    using var response = await _service.GetAsync(requestUri, cancellationToken);

                    if (!response.IsSuccessStatusCode)
                    {
                        // The body of a failed response is read only so it can be written to the
                        // debug log.
                        var failedMessage = await response.Content.ReadAsStringAsync();

                        _logger.LogMessage(LogLevel.Debug, $"Failed with status: {response.StatusCode}", nameof(GetClientSettingsAsync));
                        _logger.LogMessage(LogLevel.Debug, "Response: " + failedMessage, nameof(GetClientSettingsAsync));
                        _logger.LogMessage(LogLevel.Error, "Failed to retrieve client library settings for the device " + deviceId + ".", nameof(GetClientSettingsAsync));

                        return (false, null);
                    }

                    // Reaching this point means the status code was in the success range.
                    var stream = await response.Content.ReadAsStreamAsync();
                    var clientSettings = await _jsonSerializerWrapper.DeserializeAsync<ClientSettingsDto>(stream);

                    return (true, clientSettings);
                }
                catch (Exception ex)
                {
                    // OperationCanceledException derives from Exception, so a cancelled request
                    // also ends here and returns (false, null) instead of a cancelled task.
                    _logger.LogException($"An error occurred while trying to get the client library settings for this device {deviceId}.", ex, nameof(GetClientSettingsAsync));

                    return (false, null);
                }
            }
        }

        /// <summary>
        /// Same flow as GetClientSettingsAsync, with a second required id. deviceId is checked
        /// first, so if both ids are null the exception names deviceId.
        /// </summary>
        public Task<(bool success, ModuleSettingsDto moduleSettings)> GetModuleSettingsAsync(string deviceId, string moduleId, CancellationToken cancellationToken = default)
        {
            if (deviceId == null)
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            if (moduleId == null)
            {
                throw new ArgumentNullException(nameof(moduleId));
            }

            return GetModuleSettingsInternalAsync();

            async Task<(bool success, ModuleSettingsDto moduleSettings)> GetModuleSettingsInternalAsync()
            {
                try
                {
                    // For example, deviceId "d1" and moduleId "m1" give
                    // "api/v2/devices/d1/modules/m1".
                    var requestUri = "api/v2/devices/" + deviceId + "/modules/" + moduleId;

                    using var response = await _service.GetAsync(requestUri, cancellationToken);

                    if (!response.IsSuccessStatusCode)
                    {
                        var failedMessage = await response.Content.ReadAsStringAsync();

                        _logger.LogMessage(LogLevel.Debug, $"Failed with status: {response.StatusCode}", nameof(GetModuleSettingsAsync));
                        _logger.LogMessage(LogLevel.Debug, "Response: " + failedMessage, nameof(GetModuleSettingsAsync));
                        // The error-level message names only the module; the device id does not
                        // appear in any of these log lines.
                        _logger.LogMessage(LogLevel.Error, "Failed to retrieve the settings for the module with ID " + moduleId + ".", nameof(GetModuleSettingsAsync));

                        return (false, null);
                    }

                    var stream = await response.Content.ReadAsStreamAsync();
                    var moduleSettings = await _jsonSerializerWrapper.DeserializeAsync<ModuleSettingsDto>(stream);

                    return (true, moduleSettings);
                }
                catch (Exception ex)
                {
                    _logger.LogException("An error occurred while trying to get the settings for the module with ID " + moduleId + ".", ex, nameof(GetModuleSettingsAsync));

                    return (false, null);
                }
            }
        }
    }
}
