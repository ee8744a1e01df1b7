using System;

namespace EvviNo.Hub.DeviceManagementResources.Updates.Entities
{
    /// <summary>
    /// OsUpdateApprovalRequest
    /// </summary>
    public class OsUpdateApprovalRequest
    {
        /// <summary>
        /// Uuid
        /// </summary>
        public Guid Uuid { get; set; }

        /// <summary>
        /// Update Identifier
        /// </summary>
        public string UpdateIdentifier { get; set; }
    }
}
