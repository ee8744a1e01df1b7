using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.HubApi.TargetedUpdates
{
    /// <summary>
    /// A targeted system update (patch) as the agent reports it to the hub cache table "TargetedSystemUpdates".
    /// </summary>
    public class TargetedSystemUpdateData
    {
        public string Uuid { get; set; }

        public string ExternalUpdateUuid { get; set; }

        public string RevisionNumber { get; set; }

        public DeploymentStage Status { get; set; }

        public TargetedSystemUpdateStatusDetail StatusDetail { get; set; }

        public string ArticleId { get; set; }

        public int FailureCount { get; set; }

        public string DeploymentVersionUuid { get; set; }

        public string InstalledAt { get; set; }

        public string DownloadedAt { get; set; }

        public OperationType Action { get; set; }

        public PolicyData PolicyInfo { get; set; }

        public DeploymentQueryExecDeferralParameters QueryExecDeferralParams { get; set; }
    }

    /// <summary>
    /// UNKNOWN and NONE keep the order of the device schema's status detail; the others take the next numbers.
    /// </summary>
    public enum TargetedSystemUpdateStatusDetail
    {
        UNKNOWN,
        NONE,
        COMPLETE_PENDING_REBOOT,
        COMPLETE_REBOOT_REQUIRED,
        FAILED_PATCH_NEW_VERSION_AVAILABLE,
    }
}
