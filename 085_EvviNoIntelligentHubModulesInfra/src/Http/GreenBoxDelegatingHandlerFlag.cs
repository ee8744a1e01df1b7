namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Http
{
    /// <summary>
    /// Class to hold flag values for sending http requests to different gbs
    /// </summary>
    public static class GreenBoxDelegatingHandlerFlag
    {
        /// <summary>
        /// Flag to set for making https calls of content services etc
        /// </summary>
        public const string GreenBox = "GreenBox";

        /// <summary>
        /// Flag to set for making https calls containing authorization header
        /// </summary>
        public const string GreenBoxAuth = "GreenBoxAuth";

        /// <summary>
        /// Flag to set for making https calls with authorization header.
        /// </summary>
        public const string GreenBoxAuthHeader = "GreenBoxAuthHeader";

        /// <summary>
        /// Flag to set for making https calls without redirect of response.
        /// </summary>
        public const string GreenBoxNoRedirect = "GreenBoxNoRedirect";

        /// <summary>
        /// Flag to set for making https calls with authorization header including bearer and access token for external URLs. This is required for BRAMELOR validation.
        /// </summary>
        public const string GreenBoxAuthBramelor = "GreenBoxAuthBramelor";
    }
}
