namespace Intel.Ccs.Client.OAuth
{
    /// <summary>
    /// Provides interface for an access token cache.
    /// </summary>
    internal interface IAccessTokenCache
    {
        string AccessToken { get; }
        bool IsValid { get; }

        /// <summary>
        /// Resets the specified access token.
        /// </summary>
        /// <param name="accessToken">The access token.</param>
        /// <param name="tokenExpiration">The access token expiration (in seconds).</param>
        void Reset(string accessToken, int tokenExpiration);
    }
}
