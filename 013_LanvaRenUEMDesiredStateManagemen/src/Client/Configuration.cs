using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// Settings of the API client.
    /// </summary>
    public class Configuration : IReadableConfiguration
    {
        /// <summary>
        /// Throws an <see cref="ApiException"/> for any response with an error status (400 and above).
        /// </summary>
        public static readonly ExceptionFactory DefaultExceptionFactory = (methodName, response) =>
        {
            int status = (int)response.StatusCode;
            if (status >= 400)
            {
                return new ApiException(status, string.Format("Error calling {0}: {1}", methodName, response.RawContent));
            }
            return null;
        };

        public string BasePath { get; set; }

        public IDictionary<string, string> ApiKey { get; set; } = new Dictionary<string, string>();

        public IDictionary<string, string> ApiKeyPrefix { get; set; } = new Dictionary<string, string>();

        public string GetApiKeyWithPrefix(string apiKeyIdentifier)
        {
            if (!ApiKey.TryGetValue(apiKeyIdentifier, out string apiKeyValue))
            {
                return null;
            }
            return ApiKeyPrefix.TryGetValue(apiKeyIdentifier, out string apiKeyPrefix) ? apiKeyPrefix + " " + apiKeyValue : apiKeyValue;
        }

        /// <summary>
        /// Merges two configurations: what <paramref name="second"/> sets wins over <paramref name="first"/>.
        /// </summary>
        public static IReadableConfiguration MergeConfigurations(IReadableConfiguration first, IReadableConfiguration second)
        {
            var apiKey = new Dictionary<string, string>(first.ApiKey);
            var apiKeyPrefix = new Dictionary<string, string>(first.ApiKeyPrefix);
            foreach (var kvp in second.ApiKey) apiKey[kvp.Key] = kvp.Value;
            foreach (var kvp in second.ApiKeyPrefix) apiKeyPrefix[kvp.Key] = kvp.Value;

            return new Configuration
            {
                BasePath = second.BasePath ?? first.BasePath,
                ApiKey = apiKey,
                ApiKeyPrefix = apiKeyPrefix
            };
        }
    }
}
