/*
 * Sets a request header to a single value, dropping any earlier values and skipping format
 * validation, and returns the request for chaining.
 */
using System.Net.Http;

namespace EvviNo.Hub.Win32Agent.Common.Rest
{
    public static class HttpRequestExtensions
    {
        public static HttpRequestMessage AddHeader(this HttpRequestMessage request, string key, string value)
        {
            if (request.Headers.Contains(key))
            {
                request.Headers.Remove(key);
            }
            request.Headers.TryAddWithoutValidation(key, value);
            return request;
        }
    }
}
