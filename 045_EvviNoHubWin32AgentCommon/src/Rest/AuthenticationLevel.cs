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

        /// <summary>
        /// Signed for the enrolled user.
        /// </summary>
        User,

        /// <summary>
        /// Authenticated by a one-time token (used while the device's HMAC is fetched).
        /// </summary>
        OTA,

        /// <summary>
        /// The agent's system context.
        /// </summary>
        System,

        /// <summary>
        /// Signed as the device over the secure channel.
        /// </summary>
        DeviceSecure,

        /// <summary>
        /// No authentication.
        /// </summary>
        Anonymous,

        /// <summary>
        /// Whatever authentication the client holds.
        /// </summary>
        Any,

        /// <summary>
        /// The client's default authentication.
        /// </summary>
        Default,

        /// <summary>
        /// Signed as the device, for calls made before the user is known.
        /// </summary>
        Partial,

        /// <summary>
        /// Signed as the device, with the server's authentication answer accepted as is.
        /// </summary>
        AcceptAuth,

        /// <summary>
        /// Signed as the device, the server's certificate checked less strictly (device logs).
        /// </summary>
        ModerateSsl,

        // The DRANERIO client's poll (118); next free number, the code does not settle one.
        PinnedSslAndCertificateAuthentication,
        // The device details service call (098); next free number, the code does not settle one.
        JwtAndMutualAuth,
        // The enrollment steps (105): next free numbers, the code does not settle them.
        One,
        OAuth,
        AdminApiToken,
        // The workflow status reports (063); next free number, the code does not settle one.
        Multifactor,
        // The BIOS password report to the devices gateway (029); next free number, the code does not settle one.
        uAuth,
    }
}
