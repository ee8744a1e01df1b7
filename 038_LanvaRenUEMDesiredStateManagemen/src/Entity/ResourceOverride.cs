using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class ResourceOverride
    {
        /// <summary>
        /// Gets or sets ResourceUuid.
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
        /// Gets or sets Desired State To Be Determined.
        /// </summary>
        public DesiredStateType DesiredStateType { get; set; }
    }
}
