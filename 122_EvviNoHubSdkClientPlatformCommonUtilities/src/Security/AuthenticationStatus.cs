namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security
{
    /// <summary>
    /// How far a client connection is trusted. The order counts: every status from
    /// <see cref="AuthenticatedClient"/> upward is authenticated.
    /// </summary>
    public enum AuthenticationStatus
    {
        /// <summary>
        /// Not checked yet, or no check applied.
        /// </summary>
        NotAuthenticated = 0,

        /// <summary>
        /// A check failed; the connection is refused.
        /// </summary>
        AccessDenied = 1,

        /// <summary>
        /// The client passed a check (executable, secret, certificate or the host's callback).
        /// </summary>
        AuthenticatedClient = 2,

        /// <summary>
        /// The connection is the host's own.
        /// </summary>
        AuthenticatedHost = 3,
    }
}
