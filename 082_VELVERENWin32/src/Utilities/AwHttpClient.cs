/*
 * Puts HMAC request signing onto an HttpClient by implementing the base wrapper's header and
 * signature hooks. Headers are written to DefaultRequestHeaders, so they apply to every later
 * request made through this client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace VELVEREN.Win32.Utilities
{
    public class AwHttpClient : HmacWrapper
    {
        private readonly HttpClient request;
        private IEnumerable<string> values;

        public AwHttpClient(HttpClient request)
        {
            this.request = request;
        }

        public HttpClient Request
        {
            get { return this.request; }
        }

        /// <summary>
        /// Left empty, so no Content-Length header is set through this client.
        /// </summary>
        protected override void AddContentLength(int value)
        {
        }

        protected override void AddContentType(string value)
        {
            this.AddHeader("Content-Type", value);
        }

        protected override void AddRequestMethod(string value)
        {
            this.AddHeader("Method", value);
        }

        protected override string GetHeader(string key)
        {
            // The values field is reused as the out target. A missing key gives null, and a key
            // with several values gives the first one.
            if (!this.request.DefaultRequestHeaders.TryGetValues(key, out this.values))
            {
                return null;
            }

            return this.values.First();
        }

        protected override void AddHeader(string key, string value)
        {
            // Null or empty values are ignored. An existing key is removed first, so each key
            // holds only the latest value.
            if (!string.IsNullOrEmpty(value) && this.request.DefaultRequestHeaders.Contains(key))
            {
                this.request.DefaultRequestHeaders.Remove(key);
                this.request.DefaultRequestHeaders.TryAddWithoutValidation(key, value);
            }
            else if (!string.IsNullOrEmpty(value))
            {
                this.request.DefaultRequestHeaders.TryAddWithoutValidation(key, value);
            }
        }

        protected override string GenerateSignedBody(byte[] value)
        {
            return string.Empty;
        }

        protected override string ComputeSignature(byte[] hmacKeyBytes, string signature)
        {
            // The result is the Base64 form of a 32-byte HMAC-SHA256 digest over the UTF-8 text,
            // which is always 44 characters.
            using (HMAC hmac = new HMACSHA256(hmacKeyBytes))
            {
                var messageBytes = Encoding.UTF8.GetBytes(signature);
                return Convert.ToBase64String(hmac.ComputeHash(messageBytes));
            }
        }
    }
}
