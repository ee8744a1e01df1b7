using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Resource action class.
    /// </summary>
    public class ResourceAction
    {
        /// <inheritdoc />
        public ResourceAction(string statusReasonDescription)
        {
            StatusReasonDescription = statusReasonDescription;
        }

        /// <summary>
        /// Gets or sets the resource uuid.
        /// </summary>
        public Guid ResourceUuid { get; set; }

        /// <summary>
        /// Gets or sets the action uuid.
        /// </summary>
        public Guid ActionUuid { get; set; }

        /// <summary>
        /// Gets or sets Resource type.
        /// </summary>
        public ResourceType Type { get; set; }

        /// <summary>
        /// Gets or sets resource action.
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets resource policy.
        /// </summary>
        public ResourcePolicy Policy { get; set; }

        /// <summary>
        /// Gets or sets resource properties.
        /// </summary>
        public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets or sets list of sources.
        /// </summary>
        public List<Source> Sources { get; set; } = new List<Source>();

        /// <summary>
        /// Gets or sets IsGeneratedByOnetimeOverride.
        /// </summary>
        public bool? IsGeneratedByOnetimeOverride { get; set; }

        /// <summary>
        /// Gets or sets Action status.
        /// </summary>
        public ActionStatus Status { get; set; }

        /// <summary>
        /// Gets or sets last modified.
        /// </summary>
        public DateTime ModifiedAt { get; set; }

        /// <summary>
        /// Gets or sets ActionStatusReason.
        /// </summary>
        public ActionStatusReason StatusReason { get; set; }

        /// <summary>
        /// Gets or sets StatusReasonDescription.
        /// </summary>
        public string StatusReasonDescription { get; set; }
    }
}
