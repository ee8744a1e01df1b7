namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    using VELVEREN.Win32.Agent.Entity.ProvisionJob;
    using System.Collections.Generic;

    /// <summary>
    /// The JSON parser sets only Source and Target. The hash, version, HttpsId and NewProvision are
    /// filled only from the XML form.
    /// </summary>
    public class DownloadFileEntity : BaseProvisionEntity
    {
        /// <summary>
        /// Download File Sources list.
        /// </summary>
        public IList<FileDownloadSource> FileDownloadSources { get; set; }

        /// <summary>
        /// Empty when the XML has no filehash attribute.
        /// </summary>
        public string FileHash { get; set; }

        /// <summary>
        /// Software version.
        /// </summary>
        public string FileVersion { get; set; }

        /// <summary>
        /// Https Source
        /// </summary>
        public string HttpsId { get; set; }

        /// <summary>
        /// Whether the file is updated.
        /// </summary>
        public bool IsFileUpdated { get; set; }

        /// <summary>
        /// New Provision
        /// </summary>
        public bool NewProvision { get; set; }

    /// <summary>
    /// Source location
    /// </summary>
    public string Source { get; set; }

        /// <summary>
        /// Destintion location
        /// </summary>
        public string Target { get; set; }
    }
}
