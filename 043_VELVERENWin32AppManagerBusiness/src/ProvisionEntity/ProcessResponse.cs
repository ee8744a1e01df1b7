namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    /// <summary>
    /// Outcome of one action. GetAckMessage reads Success, Description and NeedsRestart from it.
    /// </summary>
    public class ProcessResponse
    {
        /// <summary>
        /// Description of the result
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Whether has network issue
        /// </summary>
        public bool DownloadFailedNetworkIssue { get; set; }

        /// <summary>
        /// Needs machine restart
        /// </summary>
        public bool NeedsRestart { get; set; }

        /// <summary>
        /// Is Action completed Successfully
        /// </summary>
        public bool Success { get; set; }
    }
}
