/*
 * Serializable record of one targeted system update: its UUIDs, revision, external update and
 * article identifiers, deployment stage and install state.
 */
using EvviNo.Hub.HubApi.Apps;
using System;

namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates
{
    [Serializable]
    public class TargetedSystemUpdateDetail
    {
        public Guid TargetedSystemUpdateUuid { get; set; }

        public string RevisionNumber { get; set; }

        public string ExternalUpdateUuid { get; set; }

        public string ArticleId { get; set; }

        public DeploymentStage Status { get; set; }

        public bool IsInstalled { get; set; }

        public Guid DeploymentVersionUuid { get; set; }
    }
}
