namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    /// <summary>
    /// Names the host and its clients share.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Start of the names of cache command messages (<see cref="CacheAction{T}"/> of <see cref="CacheActionType"/>).
        /// </summary>
        public const string CacheActionPrefix = "$cache";

        /// <summary>
        /// Start of the names of cache change events (<see cref="CacheAction{T}"/> of <see cref="CacheEventType"/>).
        /// </summary>
        public const string CacheEventPrefix = "$cacheEvent";

        /// <summary>
        /// Error messages a host answers with; the text is the member's name.
        /// </summary>
        public enum ErrorMessages
        {
            /// <summary>
            /// The client is not known yet: it must ask for its settings before it connects.
            /// </summary>
            AwaitingSettings,
        }
    }
}
