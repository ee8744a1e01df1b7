/*
 * Data-contract application parameters. The flags are nullable so an absent value stays apart from
 * false, plus a deployment mode string.
 */
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [DataContract]
    public class DesiredApplicationParameter
    {
        [DataMember(Name = "is_removed_on_unenroll")]
        public bool? IsRemovedOnUnenroll { get; set; }

        [DataMember(Name = "is_backup_prevented")]
        public bool? IsBackupPrevented { get; set; }

        [DataMember(Name = "deployment_mode")]
        public string DeploymentMode { get; set; }
    }
}
