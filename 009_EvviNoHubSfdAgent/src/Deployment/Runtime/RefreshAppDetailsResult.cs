namespace EvviNo.Hub.SfdAgent.Deployment.Runtime
{
    /// <summary>
    ///     Result from RefreshAppDetails method
    /// </summary>
    public enum RefreshAppDetailsResult
    {
        /// <summary>
        ///     Success
        /// </summary>
        Success,

        /// <summary>
        ///     Error and no reason to retry
        /// </summary>
        Abort,

        /// <summary>
        ///     Error and reason to retry
        /// </summary>
        Retry
    }
}
