/*
 * Describes one product inside a provisioning job: its type, payload, job id and name, product
 * name and version, download sources and several run flags.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity
{
    public class ProvisionProduct
    {
        public ProvisionProductEnum ProductType { get; set; }
        public string Payload { get; set; }
        public int ProvisionJobId { get; set; }
        public string ProvisionJobName { get; set; }
        public string ProductName { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Unique identifier for downloadable resources.
        /// </summary>
        public string ProductId { get; set; }
        public bool ExecuteUnInstall { get; set; }
        /// <summary>
        /// FileDownloadSources starts as null and is separate from FilesPresentForDownload, so this
        /// class does not keep the flag and the list in step.
        /// </summary>
        public IList<FileDownloadSource> FileDownloadSources { get; set; }
        public bool FilesPresentForDownload { get; set; }
        public bool ExecuteDetached { get; set; }
        public int PauseResume { get; set; }
        public bool RetryCount { get; set; }
        public bool ForceReprocess { get; set; }
    }
}
