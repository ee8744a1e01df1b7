/*
 * Produces a manifest by calling the native collector with a text buffer it fills, after a chain
 * of guards that can each end the call with a failed ManifestResponse. Both public overloads meet
 * in GetManifestInternal: the one without configuration passes a null config, and the other first
 * rejects an empty one. The guards run in this order: empty device, C++ runtime check (which only
 * logs), DLL directory and file presence, then the certificate check, all before the native call.
 * Any exception, including one raised while validating, becomes a failed response carrying its
 * message.
 */
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.ClientCollector.Core;
using Intel.Ccs.ClientCollector.Interfaces;
using System;
using System.Runtime.ExceptionServices;
using System.Text;

namespace Intel.Ccs.ClientCollector
{
    /// <inheritdoc />
    internal class CollectorClient : ICollectorClient
    {
        private readonly ILogger _logger;
        private readonly ISecurityValidator _securityValidator;
        private readonly IClientCollectorCppWrapper _clientCollectorCppWrapper;
        private readonly IReturnCodesHelper _returnCodesHelper;
        private readonly IDependencyManager _dependencyManager;

        public CollectorClient(ILogger logger, ISecurityValidator securityValidator, IClientCollectorCppWrapper clientCollectorCppWrapper, IReturnCodesHelper returnCodesHelper, IDependencyManager dependencyManager)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _securityValidator = securityValidator ?? throw new ArgumentNullException(nameof(securityValidator));
            _clientCollectorCppWrapper = clientCollectorCppWrapper ?? throw new ArgumentNullException(nameof(clientCollectorCppWrapper));
            _returnCodesHelper = returnCodesHelper ?? throw new ArgumentNullException(nameof(returnCodesHelper));
            _dependencyManager = dependencyManager ?? throw new ArgumentNullException(nameof(dependencyManager));
        }

        /// <inheritdoc />
        public ManifestResponse GetManifest(string device, int bufferSize = Constants.Collector.DefaultBufferSize)
        {
            return GetManifestInternal(device, null, bufferSize);
        }

        /// <inheritdoc />
        public ManifestResponse GetManifest(string device, string configJson, int bufferSize = Constants.Collector.DefaultBufferSize)
        {
            if (string.IsNullOrEmpty(configJson))
            {
                return new ManifestResponse(success: false, "ConfigJson is empty.", manifestString: string.Empty);
            }
            return GetManifestInternal(device, configJson, bufferSize);
        }

        /// <summary>
        /// On runtimes that honour this attribute, corrupted-state exceptions such as access
        /// violations from inside the native call also reach the catch below instead of passing it
        /// by.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private ManifestResponse GetManifestInternal(string device, string configJson, int bufferSize)
        {
            try
            {
                if (string.IsNullOrEmpty(device))
                {
                    return new ManifestResponse(success: false, "Device is empty.", manifestString: string.Empty);
                }

                // A missing or older runtime only produces a warning; the native call is still
                // attempted.
                if (!_dependencyManager.IsCppDependencyInstalled())
                {
                    _logger.LogMessage(LogLevel.Warning, "Please install the required C++ redistributable to avoid compatibility issues or failures. Check the logs for additional information.", nameof(GetManifestInternal));
                }

                if (!_securityValidator.DependencyLoaded())
                {
                    return new ManifestResponse(success: false, "Could not load dependencies.", manifestString: string.Empty);
                }

                // Both checks come before the first native call, which is when the runtime loads
                // the DLL named in the DllImport.
                if (!_securityValidator.VerifySignature())
                {
                    return new ManifestResponse(success: false, "Signature verification failed", manifestString: string.Empty);
                }

                int outputBufferLength = bufferSize;
                var outputBuffer = new StringBuilder(outputBufferLength);

                _logger.LogMessage(LogLevel.Debug, $"Default buffer length : {outputBufferLength}", nameof(GetManifestInternal));

                // The first attempt uses the caller's size; dataSize is read only when the size
                // flag comes back.
                int returnCode = _clientCollectorCppWrapper.GetManifest(device, outputBuffer, outputBufferLength, out var dataSize, configJson);

                // Buffer larger than default is needed
                if (_returnCodesHelper.IsCodeSet(returnCode, Enums.CollectorReturnCode.GET_MANIFEST_ERR_SIZE))
                {
                    _logger.LogMessage(LogLevel.Debug, $"returnCode            : {returnCode}", nameof(GetManifestInternal));
                    _logger.LogMessage(LogLevel.Debug, $"Required buffer length: {dataSize}", nameof(GetManifestInternal));

                    // Re-execute GetManifest with the recommendation from the first execution
                    outputBufferLength = dataSize;
                    // Example: with the default 100000 and a dataSize of 250000, the second call
                    // gets a builder with a capacity of 250000. There is only one retry, and a
                    // repeated size flag is at least 0x00000100, so it is reported as an error
                    // below.
                    outputBuffer = new StringBuilder(outputBufferLength);

                    returnCode = _clientCollectorCppWrapper.GetManifest(device, outputBuffer, outputBufferLength, out _, configJson);
                }

                _logger.LogMessage(LogLevel.Debug, $"returnCode            : {returnCode}", nameof(GetManifestInternal));
                string codeDescription = _returnCodesHelper.GetCodeDescription(returnCode);

                // Codes below 0x00000100 (OK, skip and the two warning flags) count as success.
                // Example: 0x00000002 yields success with the buffer text, and its description is
                // not returned.
                if (_returnCodesHelper.IsErrorCode(returnCode))
                {
                    return new ManifestResponse(success: false, codeDescription, manifestString: string.Empty);
                }
                else
                {
                    // Trim drops leading and trailing whitespace from the text the native side
                    // wrote.
                    return new ManifestResponse(success: true, "Manifest successfully generated", outputBuffer.ToString().Trim());
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the validators, the assembly reader or the native call end here,
                // and only their message is kept.
                return new ManifestResponse(success: false, ex.Message, manifestString: string.Empty);
            }
        }
    }
}
