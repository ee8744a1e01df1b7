using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// This unified entity will be used to send response to admin api when they request actions.
    /// </summary>
    public class UnifiedActionEntity
    {
        public long ActionId { get; set; }

        public Guid ActionUuid { get; set; }

        public Guid UserUuid { get; set; }

        public Guid DeviceUuid { get; set; }

        public Guid TenantUuid { get; set; }

        /// <summary>
        /// Action Category.
        /// Like AutoUpdate, WifiProfileUpdate
        /// Use must travers this property to create the auto update action
        /// </summary>
        public ActionCategory ActionCategory { get; set; }

        /// <summary>
        /// For assignment based actions like explicit actions / rollout actions.
        /// can be set to null for actions like autoupdates, wifi profile update.
        /// </summary>
        public Guid? ResourceUuid { get; set; }

        /// <summary>
        /// can be set to null for actions like autoupdates, wifi profile update.
        /// </summary>
        public ResourceType? ResourceType { get; set; }

        /// <summary>
        /// Arbitrary string... free text could mean anything
        /// for eg. AddWorkflow, RemoveWorkflow, UpdateWorkflow, AddAppState, Install
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Action status
        /// </summary>
        public ActionStatus? ActionStatus { get; set; }

        public ActionStatus? AdminActionStatus { get; set; }

        public ActionStatusReason? StatusReason { get; set; }

        public ActionStatusReason? AdminActionStatusReason { get; set; }

        /// <summary>
        /// Meta data can hold a json string.
        /// Different Action type will have a different meta data
        /// For auto update, will have token, policy etc...
        /// </summary>
        public string MetaData { get; set; }
        public string AdminActionMetaData { get; set; }

        /// <summary>
        /// Last Modified timestamp
        /// </summary>
        public DateTime LastModifiedTime { get; set; }

        /// <summary>
        /// Serialized json string of the resource target.
        /// Includes uuid of target, device and user...
        /// Also include wards and other related clauses for applicability...
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// Will contain an object of class Source
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Serialized json string of list of all sources (named Sources)
        /// Action sources obtained after Filtering of effective entitlements
        /// Include action uuid also...
        /// </summary>
        public string Sources { get; set; }

        /// <summary>
        /// Version string of the resource targetted
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Policy comes from the Deployment Method Entitlement, could be for
        /// auto update... (later this could be expanded to be mandatory, ignored...)
        /// </summary>
        public string Policy { get; set; }

        /// <summary>
        /// Is Action Active or should it be evicted?
        /// </summary>
        public bool? IsActive { get; set; }

        public string Audit { get; set; }
    }
}
