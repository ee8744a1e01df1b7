namespace EvviNo.Hub.SfdAgent.Deployment.Runtime
{
    /// <summary>
    ///     Status of a Hub Application request
    /// </summary>
    public enum AppStatus
    {
        /// <summary>
        ///     Success
        /// </summary>
        Success,

        /// <summary>
        ///     Failed
        /// </summary>
        Failed,

        /// <summary>
        ///     App not found
        /// </summary>
        AppNotFound,

        /// <summary>
        ///     App is blocked due to task in progress
        /// </summary>
        AppBlocked,

        /// <summary>
        ///     App not assigned.
        /// </summary>
        AppNotAssigned,

        /// <summary>
        ///     App not resolved from the access token
        /// </summary>
        AppNotResolvedFromAccessToken,

        /// <summary>
        ///     App version not found
        /// </summary>
        VersionNotPresentWithBundleId,
    }
}
