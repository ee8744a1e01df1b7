using System;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    public static partial class Extensions
    {
        /// <summary>
        /// True for a cache command, which the host answers itself.
        /// </summary>
        public static bool IsCacheMessage(this HubMessage message) => IsCacheName(message?.Name, Constants.CacheActionPrefix);

        /// <summary>
        /// True for a subscription to cache commands (which nobody may subscribe to).
        /// </summary>
        public static bool IsCacheMessage(this Subscription subscription) => IsCacheName(subscription?.Name, Constants.CacheActionPrefix);

        /// <summary>
        /// True for a subscription to cache change events.
        /// </summary>
        public static bool IsCacheEvent(this Subscription subscription) => IsCacheName(subscription?.Name, Constants.CacheEventPrefix);

        /// <summary>
        /// True when the settings response carries a client certificate.
        /// </summary>
        public static bool HasClientCert(this ClientSettingsResponse response) => !string.IsNullOrEmpty(response?.Certs?.ClientCert);

        private static bool IsCacheName(string name, string prefix) =>
            name != null && name.StartsWith(prefix + CacheAction<CacheActionType>.Separator, StringComparison.Ordinal);
    }
}
