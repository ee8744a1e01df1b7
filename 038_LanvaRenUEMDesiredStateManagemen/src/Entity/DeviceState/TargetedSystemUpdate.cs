/*
 * Records one targeted system update as reported by a device: its id, report time and revision,
 * its status and status detail, and optional external and deployment ids, article id, install and
 * download times and a failure count. Nullable members let a report leave these values out. No
 * member sets EmitDefaultValue = false, so nulls are still written by a DataContract serializer.
 */
using System;
using System.Runtime.Serialization;
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    [DataContract]
    public class TargetedSystemUpdate
    {
        [DataMember( Name = "uuid" )]
        public Guid Uuid { get; set; }

        [DataMember( Name = "reported_at" )]
        public DateTimeOffset ReportedAt { get; set; }

        [DataMember( Name = "revision_number" )]
        public string RevisionNumber { get; set; }

        [DataMember( Name = "external_update_uuid" )]
        public Guid? ExternalUpdateUuid { get; set; }

        [DataMember( Name = "status" )]
        public SupportedTargetedSystemUpdateStatus? Status { get; set; }

        [DataMember( Name = "status_detail" )]
        public SupportedTargetedSystemUpdateStatusDetail? StatusDetail { get; set; }

        [DataMember( Name = "article_id" )]
        public string ArticleId { get; set; }

        [DataMember( Name = "installed_at" )]
        public DateTimeOffset? InstalledAt { get; set; }

        [DataMember( Name = "downloaded_at" )]
        public DateTimeOffset? DownloadedAt { get; set; }

        [DataMember( Name = "deployment_version_uuid" )]
        public Guid? DeploymentVersionUuid { get; set; }

        [DataMember( Name = "failure_count" )]
        public int? FailureCount { get; set; }
    }
}
