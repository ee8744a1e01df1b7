namespace VELVEREN.Win32.Utilities.Platforms.Windows.CommandExecutionHelper
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Logging;

    /// <inheritdoc cref="IAwWebClient" />
    public class AwWebClient : IAwWebClient
    {
        internal const string ContentTypeJson = "application/json";
        private const string MVersion = "1";

        private const string CHeaderFormat =
            "aw-device-uid:{0}\n";

        private readonly ILogger<AwWebClient> logger;

        /// <summary>
        /// Original canAddRequestBodyToSignature value
        /// </summary>
        private readonly bool canAddRequestBodyToSignature;

        private byte[] hmacKeyBytes;

        // arguments to the connection
        private byte[] mRequestBody;
        private string mDate;
        private Uri requestUrl;

        // to produce the signature
        private string lanvaRenAuthToken = string.Empty;
        private string mKey = string.Empty;
        private string mGroup = string.Empty;
        private string mDeviceUid = string.Empty;
        private string mVerb = string.Empty;

        private string mCanonicalizedHeaders = string.Empty;
        private string mCanonicalizedResource = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="AwWebClient" /> class.
        /// </summary>
        /// <param name="pRequestUrl">URL for the web request</param>
        /// <param name="pRequestMethod">The HTTP method to use with the request</param>
        /// <param name="deviceUdid">Device Identifier</param>
        /// <param name="hmacbytes">  Private key for authentication</param>
        /// <param name="contentType">Content type of the request body</param>
        /// <param name="requestBody">A request body</param>
        /// <param name="bundleId">     The id of the group the device is in.</param>
        /// <param name="serverDateTime">Server DateTime which is getting used for HMAC generation</param>
        /// <param name="lanvaRenAuthToken">Authentication cookie from the server (E.g. SAML)</param>
        /// <param name="canAddRequestBodyToSignature">Whether to add the request body to the signature. Some endpoints expect the body to be signed whereas other will not.</param>
        public AwWebClient(
            Uri pRequestUrl,
            string pRequestMethod,
            string deviceUdid,
            byte[] hmacbytes,
            string contentType,
            byte[] requestBody,
            string bundleId,
            DateTime serverDateTime,
            ILogger<AwWebClient> logger,
            string lanvaRenAuthToken = "",
            bool canAddRequestBodyToSignature = true)
        {
            this.logger = logger;

            if (this.WebRequest == null)
            {
                this.WebRequest = WebRequest.Create(pRequestUrl) as HttpWebRequest;
            }

            this.canAddRequestBodyToSignature = canAddRequestBodyToSignature;

            this.WebRequest.Headers.GetType().GetMethod(
                "AddWithoutValidate",
                BindingFlags.Instance | BindingFlags.NonPublic);

            this.InitializeAwWebRequest(
                pRequestUrl,
                pRequestMethod,
                deviceUdid,
                hmacbytes,
                contentType,
                requestBody,
                serverDateTime,
                bundleId,
                lanvaRenAuthToken);
        }

        /// <inheritdoc />
        public WebRequest WebRequest { get; set; }

        /// <inheritdoc />
        public void InitializeAwWebRequest(
            Uri pRequestUrl,
            string pRequestMethod,
            string deviceUdid,
            byte[] hmacKeyBytes,
            string contentType,
            byte[] requestBody,
            DateTime serverDateTime,
            string bundleId = "",
            string lanvaRenAuthToken = "")
        {
            this.WebRequest.ContentType = ContentTypeJson;
            this.WebRequest.Method = pRequestMethod;

            // Update local variables and HMAC variables
            this.requestUrl = pRequestUrl;
            this.mVerb = pRequestMethod;
            this.mDate = this.HmacDate(serverDateTime);
            this.mDeviceUid = deviceUdid;
            this.hmacKeyBytes = hmacKeyBytes;
            this.mKey = this.mKey ?? string.Empty;
            this.mGroup = bundleId;

            // Initialize values to be used when generating the HMAC
            this.mCanonicalizedHeaders = string.Format(AwWebClient.CHeaderFormat, this.mDeviceUid);
            this.mCanonicalizedResource = this.GetCanonicalizedResource();
            this.mRequestBody = requestBody;
            this.lanvaRenAuthToken = lanvaRenAuthToken;

            // Add the actual required HTTP headers
            this.AddAuthHeaders();
        }

        /// <returns> Returns the <see cref="Task" /> containing request stream for the request.</returns>
        public Task<Stream> GetRequestStreamAsync()
        {
            return this.WebRequest.GetRequestStreamAsync();
        }

        /// <returns> Returns the <see cref="Task" /> containing web response from the internet resource.</returns>
        public Task<WebResponse> GetResponseAsync()
        {
            return this.WebRequest.GetResponseAsync();
        }

        /// <summary>
        /// Compute the HMAC signature for the web request.
        /// </summary>
        /// <returns>String containing signature</returns>
        public virtual string ComputeSignature()
        {
            // Convert the key from secret string in manifest to byte array (read key as UTF-8 encoded string and create bytes from that string)
            if (this.hmacKeyBytes == null)
            {
                // ReSharper disable once PossibleNullReferenceException
                this.hmacKeyBytes = Encoding.UTF8.GetBytes(this.mKey);
            }

            using (HMAC hmac = new HMACSHA256(this.hmacKeyBytes))
            {
                byte[] requestBody = Encoding.UTF8.GetBytes(this.GenerateSignature());
                return Convert.ToBase64String(hmac.ComputeHash(requestBody));
            }
        }

        private void AddHeader(string key, string value)
        {
            // Any of these calls to add headers could fail, wipe out the request, not be added, etc.
            this.WebRequest.Headers[key] = value;
        }

        private void AddAuthHeaders()
        {
            this.AddHeader("aw-auth-signature-version", AwWebClient.MVersion);
            this.AddHeader("aw-auth-signature-method", "HMAC-SHA256");
            this.AddHeader("aw-auth-realm", "device");
            this.AddHeader("aw-device-uid", this.mDeviceUid);
            this.AddHeader("aw-auth-group-id", this.mGroup);

            this.WebRequest.Headers.GetType().GetMethod(
                "AddWithoutValidate",
                BindingFlags.Instance | BindingFlags.NonPublic).Invoke((this.WebRequest as HttpWebRequest).Headers, new object[] { "Date", this.mDate });

            // Authorization
            this.AddHeader("Authorization", this.mDeviceUid + ":" + this.ComputeSignature());

            // Add the device language
            this.AddHeader("Accept-Language", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

            // Add the auth token header
            this.AddHeader("x-lanvaren-authtoken", this.lanvaRenAuthToken);

            if (!string.IsNullOrWhiteSpace(CorrelationContext.Current))
            {
                this.AddHeader("X-Correlation-ID", CorrelationContext.Current);
            }
        }

        // Use current property values to generate the HMAC signature string
        private string GenerateSignature()
        {
            var builder = new StringBuilder();
            builder.Append(this.mVerb + "\n");
            builder.Append(this.WebRequest.Headers["Content-Encoding"] ?? string.Empty + "\n");
            builder.Append(this.WebRequest.Headers["Content-Language"] ?? string.Empty + "\n");
            builder.Append(AwWebClient.ContentTypeJson);
            builder.Append('\n');
            builder.Append(this.mDate + "\n");
            builder.Append(this.WebRequest.Headers["If-Modified-Since"] ?? string.Empty + "\n");
            builder.Append(this.WebRequest.Headers["If-Match"] ?? string.Empty + "\n");
            builder.Append(this.WebRequest.Headers["If-None-Match"] ?? string.Empty + "\n");
            builder.Append(this.WebRequest.Headers["If-Unmodified-Since"] ?? string.Empty + "\n");
            builder.Append(this.WebRequest.Headers["Range"] ?? string.Empty + "\n");

            builder.Append(this.mCanonicalizedHeaders);
            builder.Append(this.mCanonicalizedResource);

            if (this.canAddRequestBodyToSignature)
            {
                builder.Append(this.GenerateSignedBody());
            }

            return builder.ToString();
        }

        // Generate the date to be added to HTTP request headers
        private string HmacDate(DateTime serverDateTime)
        {
            if (serverDateTime == DateTime.MinValue)
            {
                serverDateTime = DateTime.UtcNow;
            }

            this.logger.LogDebug("DateTime being used : {serverDateTime}", serverDateTime);

            return string.Format("{0}/{1}/{2} {3}:{4}:{5}", serverDateTime.Month, serverDateTime.Day, serverDateTime.Year, serverDateTime.Hour, serverDateTime.Minute, serverDateTime.Second);
        }

        // If this web request has a body, hash it so it can be added when the signature is computed
        private string GenerateSignedBody()
        {
            Log.Logger.LogDebug("Generating Signed Body.");

            if (this.mRequestBody?.Length > 0)
            {
                try
                {
                    using (SHA256 sHa = SHA256.Create())
                    {
                        return Convert.ToBase64String(sHa.ComputeHash(this.mRequestBody));
                    }
                }
                catch(Exception ex)
                {
                    this.logger.LogError(ex, "Hash Computation for the Request Body failed.");
                }
            }

            return string.Empty;
        }

        // Construct the canonicalized resource string.
        private string GetCanonicalizedResource()
        {
            return this.requestUrl.Host.ToLowerInvariant() + this.requestUrl.AbsolutePath.ToLowerInvariant();
        }
    }
}
