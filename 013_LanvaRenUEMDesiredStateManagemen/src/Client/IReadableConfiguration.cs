using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// The settings the API classes read: the service's base path and the API keys sent as headers.
    /// </summary>
    public interface IReadableConfiguration
    {
        string BasePath { get; }

        /// <summary>API keys by identifier (the header name, e.g. DsmQuery or DsmWrite).</summary>
        IDictionary<string, string> ApiKey { get; }

        /// <summary>Prefixes put before the API key of the same identifier.</summary>
        IDictionary<string, string> ApiKeyPrefix { get; }

        /// <summary>The API key of the identifier with its prefix, or null when no key is set.</summary>
        string GetApiKeyWithPrefix(string apiKeyIdentifier);
    }
}
