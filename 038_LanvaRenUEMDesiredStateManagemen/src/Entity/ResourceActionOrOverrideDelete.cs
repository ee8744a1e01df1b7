using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Class representing resource action override delete.
    /// </summary>
    public class ResourceActionOrOverrideDelete
    {
        /// <summary>
        /// Gets or sets resource uuid.
        /// </summary>
        public Guid ResourceUuid { get; set; }

        /// <summary>
        /// Gets or sets version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets target.
        /// </summary>
        public string Target { get; set; }
    }
}
