using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class DeviceOverride
    {
        /// <summary>
        /// Gets or sets ResourceUUid.
        /// </summary>
        public Guid ResourceUuid { get; set; }

        /// <summary>
        /// Gets or sets DeviceUuid.
        /// </summary>
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Gets or sets UserUuid.
        /// </summary>
        public Guid UserUuid { get; set; }

        /// <summary>
        /// Gets or sets ResourceType.
        /// </summary>
        public ResourceType Type { get; set; }

        /// <summary>
        /// Gets or sets Source.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Get or sets action type.
        /// </summary>
        public string ActionType { get; set; }
    }
}
