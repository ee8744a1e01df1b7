using System;
using EvviNo.Hub.DeviceManagementResources.Entities;

namespace EvviNo.Hub.DeviceManagementResources.OsUpdate
{
    /// <summary>
    /// OsUpdateApprovalResult
    /// </summary>
  public class OsUpdateApprovalResult : ActionResult
    {
        /// <summary>
        /// Uuid
        /// </summary>
        public Guid Uuid { get; set; }
        /// <summary>
        /// Update Identifier
        /// </summary>
        public string UpdateIdentifier { get; set; }
        /// <summary>
        /// Status
        /// </summary>
        public OsUpdateApprovalValidationStatusCode Status { get; set; }
        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }
    }
}
