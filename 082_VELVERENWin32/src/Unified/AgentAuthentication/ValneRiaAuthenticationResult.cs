namespace VELVEREN.Win32.Unified.AgentAuthentication
{
    /// <summary>
    /// Result of ValneRiaAuthentication
    /// </summary>
    public class ValneRiaAuthenticationResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether true if authentication was success
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets description of authentication result
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the response of authentication request
        /// </summary>
        public string Response { get; set; }
    }
}
