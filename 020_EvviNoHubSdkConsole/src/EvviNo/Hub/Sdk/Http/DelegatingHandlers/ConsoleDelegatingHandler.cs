using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Console.Security;
using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.Sdk.Security;
using EvviNo.Sdk.Security.Hash;

namespace EvviNo.Hub.Sdk.Http.DelegatingHandlers
{
    /// <summary>
    /// Http message handler.
    /// </summary>
    public class ConsoleDelegatingHandler : DelegatingHandler
    {
        /// <summary>
        /// The Hmac Sha1 algorithms
        /// </summary>
        public const string HmacSha1 = "HMAC-SHA1";

        /// <summary>
        /// The Hmac Sha256 algorithms
        /// </summary>
        public const string HmacSha256 = "HMAC-SHA256";

        /// <summary>
        /// Initializes an instance of the <see cref="ConsoleDelegatingHandler"/> class.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="tokenVault"></param>
        /// <param name="hashProvider"></param>
        /// <param name="settings"></param>
        public ConsoleDelegatingHandler(ILogger<ConsoleDelegatingHandler> logger, IConsoleTokenVault tokenVault, IHashProvider hashProvider, IConsoleSettings settings)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            Validator.ValidateObject(settings, nameof(settings));
            ConsoleSettings = settings;

            Validator.ValidateObject(hashProvider, nameof(hashProvider));
            HashProvider = hashProvider;

            Validator.ValidateObject(tokenVault, nameof(tokenVault));
            ConsoleTokenVault = tokenVault;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="ConsoleDelegatingHandler"/> class.
        /// </summary>
        /// <param name="innerHandler"></param>
        /// <param name="logger"></param>
        /// <param name="tokenVault"></param>
        /// <param name="hashProvider"></param>
        /// <param name="settings"></param>
        public ConsoleDelegatingHandler(HttpMessageHandler innerHandler, ILogger<ConsoleDelegatingHandler> logger, IConsoleTokenVault tokenVault, IHashProvider hashProvider, IConsoleSettings settings) : base(innerHandler)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            Validator.ValidateObject(settings, nameof(settings));
            ConsoleSettings = settings;

            Validator.ValidateObject(hashProvider, nameof(hashProvider));
            HashProvider = hashProvider;

            Validator.ValidateObject(tokenVault, nameof(tokenVault));
            ConsoleTokenVault = tokenVault;
        }

        #region Properties

        public IConsoleTokenVault ConsoleTokenVault { get; }

        private IConsoleSettings ConsoleSettings { get; }

        private IHashAlgorithm HashAlgorithm { get; set; }

        private IHashProvider HashProvider { get; }

        private string HMAC { get; set; }

        private IHmacAlgorithm HmacAlgorithm { get; set; }

        private string HmacSha { get; set; }

        private bool IsHmac
        {
            get { return (!string.IsNullOrWhiteSpace(HMAC)); }
        }

        private ILogger<ConsoleDelegatingHandler> Logger { get; }

        #endregion

        #region Methods

        internal string EncryptHmacSha(byte[] hmacKey, string data)
        {
            return HmacAlgorithm.Sign(data, hmacKey);
        }

        /// <summary>
        /// Takes an HttpRequestMessage and Signs
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        internal async Task<string> GenerateAuthorization(HttpRequestMessage arg)
        {
            var signature = await GenerateSignature(arg);

            // The stored key string is turned into UTF-8 bytes and used directly as the HMAC key.
            var hmac = System.Text.Encoding.UTF8.GetBytes(HMAC);
            return EncryptHmacSha(hmac, signature);
        }

        /// <summary>
        /// Builds the string to be signed.
        /// </summary>
        /// <param name="httpRequestMessage"></param>
        /// <returns>The string to be signed</returns>
        internal async Task<string> GenerateSignature(HttpRequestMessage httpRequestMessage)
        {
            //Build request
            StringBuilder sb = new StringBuilder();
            // Each line of the string to sign is a fixed slot ending in a newline; a missing
            // header still yields an empty line, so the order and count must match what the server
            // rebuilds.
            sb.Append($"{httpRequestMessage.Method.Method}\n");
            sb.Append($"{GetContentHeaderValue(httpRequestMessage, "Content-Encoding")}\n");
            sb.Append($"{GetContentHeaderValue(httpRequestMessage, "Content-Language")}\n");
            sb.Append($"{GetContentHeaderValue(httpRequestMessage, "Content-Type")}\n");
            sb.Append($"{GetHeaderValue(httpRequestMessage, "Date")}\n");
            sb.Append($"{GetHeaderValue(httpRequestMessage, "If-Modified-Since")}\n");
            sb.Append($"{GetHeaderValue(httpRequestMessage, "If-Match")}\n");
            sb.Append($"{GetHeaderValue(httpRequestMessage, "If-None-Match")}\n");
            sb.Append($"{GetHeaderValue(httpRequestMessage, "If-Unmodified-Since")}\n");
            sb.Append($"{GetHeaderValue(httpRequestMessage, "Range")}\n");
            // The device id is signed as a literal line from settings, not read from the request
            // headers.
            sb.Append($"aw-device-uid:{ConsoleSettings.Udid}\n");
            // No newline follows the resource, so the body hash, when present, is appended
            // directly after it.
            sb.Append($"{GetCanonicalizedResource(httpRequestMessage.RequestUri)}");

            // Only requests with content get a body hash; a request without content ends at the
            // canonical resource.
            if (IsHmac && httpRequestMessage.Content != null)
            {
                var stream = await httpRequestMessage.Content.ReadAsStreamAsync();
                sb.Append($"{GenerateSignedBody(stream)}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Generates a signed body
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        internal string GenerateSignedBody(Stream stream)
        {
            // Rewinding before hashing covers a stream already read; rewinding after leaves it at
            // the start for sending.
            stream.Seek(0, SeekOrigin.Begin);
            var hashValue = HashAlgorithm.HashData(stream);
            stream.Seek(0, SeekOrigin.Begin);
            return Convert.ToBase64String(hashValue);
        }

        /// <summary>
        /// Obtains the url route and formats the url.
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <returns></returns>
        internal string GetCanonicalizedResource(Uri requestUrl)
        {
            return $"{requestUrl.Host.ToString().ToLowerInvariant()}{requestUrl.AbsolutePath.ToString().ToLowerInvariant()}";
        }

        /// <summary>
        /// Gets the ContentHeader values.
        /// </summary>
        /// <param name="httpRequestMessage"></param>
        /// <param name="header"></param>
        /// <returns>The first value of the content header</returns>
        internal string GetContentHeaderValue(HttpRequestMessage httpRequestMessage, string header)
        {
            string rtnValue = string.Empty;
            IEnumerable<string> values = null;

            if (httpRequestMessage != null &&
                httpRequestMessage.Content?.Headers?.Contains(header) == true)
            {
                if (httpRequestMessage?.Content?.Headers?.TryGetValues(header, out values) != null)
                {
                    rtnValue = values?.FirstOrDefault();
                }
            }

            return rtnValue;
        }

        /// <summary>
        /// Gets the Header Values.
        /// </summary>
        /// <param name="httpRequestMessage"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        internal string GetHeaderValue(HttpRequestMessage httpRequestMessage, string header)
        {
            string rtnValue = string.Empty;
            IEnumerable<string> values = null;

            if (httpRequestMessage != null &&
                httpRequestMessage.Headers?.Contains(header) == true)
            {
                if (httpRequestMessage?.Headers?.TryGetValues(header, out values) != null)
                {
                    rtnValue = values?.FirstOrDefault();
                }
            }

            return rtnValue;
        }

        /// <summary>
        /// Gets a formatted date timestamp
        /// </summary>
        /// <returns></returns>
        internal string GetHmacDate()
        {
            // Fields are not zero-padded, so 5 March 2024 at 09:07:03 UTC gives "3/5/2024 9:7:3".
            // All parts come from a single clock read.
            var now = DateTime.UtcNow;
            return $"{now.Month}/{now.Day}/{now.Year} {now.Hour}:{now.Minute}:{now.Second}";
        }

        /// <summary>
        /// Takes an HttpRequestMessage and Signs.
        /// </summary>
        /// <param name="httpRequestMessage"></param>
        /// <returns>The Task.</returns>
        internal async Task Sign(HttpRequestMessage httpRequestMessage)
        {
            // Signing needs the HMAC key; without it there is nothing to put in the Authorization
            // header.
            if (!IsHmac)
            {
                throw new InvalidOperationException("Only requests created with HMAC key can be signed.");
            }

            var auth = await GenerateAuthorization(httpRequestMessage);
            // Any existing Authorization header is replaced so the request carries exactly one
            // signature.
            if (httpRequestMessage.Headers.Contains("Authorization"))
            {
                Logger.LogInformation("~~ Almost had a duplicate Authorization header! ~~");
                httpRequestMessage.Headers.Remove("Authorization");
            }

            // The header value is the device id, a colon, then the HMAC result.
            httpRequestMessage.Headers.TryAddWithoutValidation("Authorization", ConsoleSettings.Udid + ":" + auth);
        }

        /// <summary>
        /// Takes an HttpRequestMessage and Signs
        /// </summary>
        /// <param name="httpRequestMessage"></param>
        /// <returns>The Task.</returns>
        internal async Task SignPayloadAsync(HttpRequestMessage httpRequestMessage)
        {
            try
            {
                // Algorithms must be set before the default headers are built, since the signature
                // method header reads HmacSha.
                SetupHashingAlgorithms();
                var defaultHeaders = GetDefaultHeaders();
                // Headers already on the request win; defaults are added only for names not yet
                // present, so a caller-set Date is kept and signed.
                var headers = defaultHeaders.Where(header => !httpRequestMessage.Headers?.Contains(header.Key) == true);
                foreach (var header in headers)
                {
                    httpRequestMessage.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                // Default headers are added before signing because the Date header is one of the
                // signed slots.
                if (IsHmac)
                {
                    await Sign(httpRequestMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Sends a response.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Returns the Task.</returns>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The body is buffered into a byte array so it can be read twice, once for the body
            // hash and once when sent; the old content headers are copied to the new content
            // before signing.
            if (request.Content != null)
            {
                var originalContent = request.Content;
                var byteContent = new ByteArrayContent(request.Content?.ReadAsByteArrayAsync()?.Result ?? new byte[] { });
                foreach (var header in originalContent.Headers)
                {
                    byteContent.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                request.Content?.Headers?.Clear();
                request.Content = byteContent;
                originalContent.Dispose();
            }

            // The key is reread from the vault on every send, so a key updated through
            // SetHmacAsync takes effect on the next request; an empty or missing key fails
            // validation here and nothing is sent.
            HMAC = await ConsoleTokenVault.GetHmacAsync();
            Validator.ValidateString(HMAC, nameof(HMAC));
            await SignPayloadAsync(request);

            var response = await base.SendAsync(request, cancellationToken);
            return response;
        }

        /// <summary>
        /// Sets up hash algorithms
        /// </summary>
        protected void SetupHashingAlgorithms()
        {
            // SHA-256 is always chosen here, so the HmacSha1 constant is not selected on this
            // path.
            HashAlgorithm = HashProvider.GetHashAlgorithm(HashAlgorithms.Sha256);
            HmacAlgorithm = HashProvider.GetHmacAlgorithm(HmacAlgorithms.HmacSha256);
            HmacSha = HmacSha256;
        }

        /// <summary>
        /// Gets the default headers.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetDefaultHeaders()
        {
            return new Dictionary<string, string>
            {
                { "aw-auth-signature-version", "1" },
                { "aw-auth-signature-method", HmacSha },
                { "aw-auth-realm", "device" },
                { "aw-device-uid", ConsoleSettings.Udid },
                { "aw-auth-group-id", ConsoleSettings.BundleId },
                { "Date", GetHmacDate() },
                { "Accept-Language", System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName },
            };
        }

        #endregion
    }
}
