namespace VELVEREN.Win32.Utilities
{
    using System;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Creates HMAC Signature Header and signs the payload.
    /// </summary>
    public abstract class HmacWrapper
    {
        private const string Version = "1";
        private const string CHeaderFormat = "aw-device-uid:{0}\n";
        private string key = string.Empty;
        private string groupId = string.Empty;
        private string deviceUid = string.Empty;
        private string verb = string.Empty;
        private string canonicalizedHeaders = string.Empty;
        private string canonicalizedResource = string.Empty;
        private byte[] hmacKeyBytes;
        private byte[] requestBody;
        private string date;
        private Uri requestUrl;
        private string contentType;

        /// <summary>
        /// Gets header value based on the given header key.
        /// </summary>
        /// <param name="key">Header Key</param>
        /// <returns>Returns the header value.</returns>
        protected abstract string GetHeader(string key);

        /// <summary>
        /// Adds a header to the request.
        /// </summary>
        /// <param name="key">The header key.</param>
        /// <param name="value">The header value.</param>
        protected abstract void AddHeader(string key, string value);

        /// <summary>
        /// Adds the Content-Type HTTP header.
        /// </summary>
        /// <param name="value">The content type.</param>
        protected abstract void AddContentType(string value);

        /// <summary>
        /// Adds the Content-Length HTTP header.
        /// </summary>
        /// <param name="value">The length of the content.</param>
        protected abstract void AddContentLength(int value);

        /// <summary>
        /// Adds the request method for the request.
        /// </summary>
        /// <param name="value">The HTP method (GET, POST, PIT, etc)</param>
        protected abstract void AddRequestMethod(string value);

        /// <summary>
        /// Generate an encrypted request as byte array.
        /// </summary>
        /// <param name="value">The request body.</param>
        /// <returns>The hash of the request body.</returns>
        protected abstract string GenerateSignedBody(byte[] value);

        /// <summary>
        /// Computes and generates the signature.
        /// </summary>
        /// <param name="hmacKeyBytes">The HMAC key bytes.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>The signed signature.</returns>
        protected abstract string ComputeSignature(byte[] hmacKeyBytes, string signature);

        /// <summary>
        /// Signs the specified request.
        /// </summary>
        /// <param name="requestUrl">The request URL.</param>
        /// <param name="requestMethod">The request method.</param>
        /// <param name="deviceUdid">The device UDID.</param>
        /// <param name="hmacToken">The HMAC token.</param>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="requestBody">The request body.</param>
        /// <param name="bundleId">The bundle identifier.</param>
        /// <param name="hmacTokenBytes">The PKCS #7 encoded hmac token.</param>
        public void SignPayload(Uri requestUrl, string requestMethod, string deviceUdid, string hmacToken, string contentType, byte[] requestBody, string bundleId, byte[] hmacTokenBytes)
        {
            Initialize(requestUrl, requestMethod, deviceUdid, hmacToken, contentType, requestBody, bundleId, hmacTokenBytes, DateTime.MinValue);
            this.AddAuthHeaders();
        }

        /// <summary>
        /// Generates the auth headers.
        /// </summary>
        /// <param name="requestUrl">The request URL.</param>
        /// <param name="requestMethod">The request method.</param>
        /// <param name="deviceUdid">The device udid.</param>
        /// <param name="hmacToken">The hmac token.</param>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="requestBody">The request body.</param>
        /// <param name="bundleId">The bundle identifier.</param>
        /// <param name="hmacTokenBytes">The PKCS #7 encoded hmac token.</param>
        /// <param name="serverDateTime">The server date and time.</param>
        public void SignPayload(Uri requestUrl, string requestMethod, string deviceUdid, string hmacToken, string contentType, byte[] requestBody, string bundleId, byte[] hmacTokenBytes, DateTime serverDateTime)
        {
            Initialize(requestUrl, requestMethod, deviceUdid, hmacToken, contentType, requestBody, bundleId, hmacTokenBytes, serverDateTime);
            AddAuthHeaders();
        }

        private void AddAuthHeaders()
        {
            AddHeader("aw-auth-signature-version", Version);
            AddHeader("aw-auth-signature-method", "HMAC-SHA256");
            AddHeader("aw-auth-realm", "device");
            AddHeader("aw-device-uid", deviceUid);
            AddHeader("aw-auth-group-id", groupId);
            AddContentType(contentType);
            AddHeader("Date", date);
            AddHeader("Authorization", deviceUid + ":" + ComputeSignature(hmacKeyBytes ?? Encoding.UTF8.GetBytes(key), GenerateSignature()));
            AddHeader("Accept-Language", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            if (!string.IsNullOrWhiteSpace(EvviNo.Hub.Logging.CorrelationContext.Current))
            {
                AddHeader("X-Correlation-ID", EvviNo.Hub.Logging.CorrelationContext.Current);
            }
        }

        /// <summary>
        /// Generates the signature for the case of current datetime
        /// </summary>
        /// <returns>The generated signature</returns>
        private string GenerateSignature()
        {
            //// Before
            //// 1. Request Verb
            //// 2. Content-Encoding header
            //// 3. Content-Language header
            //// 4. Content-Type request header
            //// 5. Date header
            //// 6. If-Modified-Since
            //// 7. If-Match
            //// 8. If-None-Match
            //// 9. If-Unmodified-Since
            //// 10. Range
            //// ---------
            //// Canonicalized headers

            //// Canonicalized headers
            //// ---------
            //// After
            //// Resource
            //// Body

            var str = new StringBuilder();
            str.Append(verb + "\n");
            str.Append((GetHeader("Content-Encoding") ?? string.Empty) + "\n");
            str.Append((GetHeader("Content-Language") ?? string.Empty) + "\n");
            str.Append((GetHeader("Content-Type") ?? string.Empty) + "\n");
            str.Append(date + "\n");
            str.Append((GetHeader("If-Modified-Since") ?? string.Empty) + "\n");
            str.Append((GetHeader("If-Match") ?? string.Empty) + "\n");
            str.Append((GetHeader("If-None-Match") ?? string.Empty) + "\n");
            str.Append((GetHeader("If-Unmodified-Since") ?? string.Empty) + "\n");
            str.Append((GetHeader("Range") ?? string.Empty) + "\n");
            str.Append(canonicalizedHeaders);
            str.Append(canonicalizedResource);
            str.Append(GenerateSignedBody(requestBody));
            return str.ToString();
        }

        /// <summary>
        /// Converts Payload time to a HMAC formatted string (MM/dd/yyyy HH:MM:SS).
        /// </summary>
        /// <param name="serverDateTime">The server time stamp.</param>
        /// <returns>HMAC time stamp.</returns>
        private string HMACDate(DateTime serverDateTime)
        {
            if (serverDateTime == DateTime.MinValue)
            {
                serverDateTime = DateTime.UtcNow;
            }

            return string.Format("{0}/{1}/{2} {3}:{4}:{5}", serverDateTime.Month, serverDateTime.Day, serverDateTime.Year, serverDateTime.Hour, serverDateTime.Minute, serverDateTime.Second);
        }

        /// <summary>
        /// HMAC Wrapper Initializer.
        /// </summary>
        /// <param name="requestUrl">Request URI</param>
        /// <param name="requestMethod">Http Request Method</param>
        /// <param name="deviceUdid">Unique Device Identifier</param>
        /// <param name="hmacToken">HMAC Token</param>
        /// <param name="contentType">ContentType e.g. application/json</param>
        /// <param name="requestBody">RequestBody</param>
        /// <param name="bundleId">Bundle Identifier</param>
        /// <param name="hmacTokenBytes">The PKCS #7 encoded hmac token.</param>
        /// <param name="serverDateTime">The server datetime</param>
        private void Initialize(Uri requestUrl, string requestMethod, string deviceUdid, string hmacToken, string contentType, byte[] requestBody, string bundleId, byte[] hmacTokenBytes, DateTime serverDateTime)
        {
            AddRequestMethod(requestMethod);
            this.requestUrl = requestUrl;
            verb = requestMethod;
            date = HMACDate(serverDateTime);
            deviceUid = deviceUdid;
            hmacKeyBytes = hmacTokenBytes;
            if (hmacKeyBytes == null)
            {
                key = hmacToken;
            }

            groupId = bundleId;
            canonicalizedHeaders = string.Format(CHeaderFormat, deviceUid);
            canonicalizedResource = GetCanonicalizedResource();
            this.contentType = contentType;
            if (requestBody != null)
            {
                AddContentLength(requestBody.Length);
            }

            this.requestBody = requestBody;
        }

        /// <summary>
        /// Generates the canonicalized resource from the HTTP Request URL
        /// </summary>
        /// <returns>Canonicalized resource value</returns>
        private string GetCanonicalizedResource()
        {
            return requestUrl.Host.ToLowerInvariant() + requestUrl.AbsolutePath.ToLowerInvariant();
        }
    }
}
