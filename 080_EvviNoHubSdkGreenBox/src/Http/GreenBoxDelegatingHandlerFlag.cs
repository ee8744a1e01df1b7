namespace EvviNo.Hub.Sdk.GreenBox.Http
{
    /// <summary>
    /// Class to provide the delegating handler as a flag to be configured for specific GreenBox Http Client configuration
    /// </summary>
    public static class GreenBoxDelegatingHandlerFlag
    {
        /// <summary>
        /// Flag for GreenBox Delegating Handler
        /// </summary>
        public const string GreenBox = "GreenBox";

        /// <summary>
        /// Flag for GreenBox Authentication Delegating Handler
        /// </summary>
        public const string GreenBoxAuth = "GreenBoxAuth";

        /// <summary>
        /// Flag for Green Box Authentication Header Delegating Handler
        /// </summary>
        public const string GreenBoxAuthHeader = "sGreenBoxAuthHeader";

        /// <summary>
        /// Flag for Green Box No Redirect Delegating Handler
        /// </summary>
        public const string GreenBoxNoRedirect = "GreenBoxNoRedirect";
    }
}
