namespace EvviNo.Hub.Win32Agent.Common.Error
{
    /// <summary>
    /// Error codes the agent reports.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// The server answered with an error.
        /// </summary>
        ERR_Server_Error,

        HmacAuthenticationFailed,

        AW_THD_CERTIFICATE_INSTALL_FAILED,
    }
}
