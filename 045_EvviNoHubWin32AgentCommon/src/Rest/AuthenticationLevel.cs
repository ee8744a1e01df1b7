namespace EvviNo.Hub.Win32Agent.Common.Rest
{
    /// <summary>
    /// How a REST request to the management server is authenticated; the client's interceptors sign the
    /// request accordingly.
    /// </summary>
    public enum AuthenticationLevel
    {
        /// <summary>
        /// Signed as the enrolled device (the default of every request).
        /// </summary>
        Device,

        /// <summary>
        /// The agent's own internal calls, such as file downloads.
        /// </summary>
        Internal,
    }
}
