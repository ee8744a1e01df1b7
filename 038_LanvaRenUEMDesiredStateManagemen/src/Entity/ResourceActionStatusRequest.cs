using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Class representing the resource action status request.
    /// </summary>
    public class ResourceActionStatusRequest
    {
        /// <summary>
        /// Gets or sets resource uuid.
        /// </summary>
        public Guid ResourceUuid { get; set; }

        /// <summary>
        /// Gets or sets resource action.
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets action status.
        /// </summary>
        public ActionStatus Status { get; set; }

        /// <summary>
        /// Gets or sets resource version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets resource target.
        /// </summary>
        public string Target { get; set; }
    }
}
