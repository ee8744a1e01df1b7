using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Represents the matching resource.
    /// </summary>
    public class MatchingResource
    {
        /// <summary>
        /// Gets and sets the resource Unique Id.
        /// </summary>
        public Guid ResourceUuid { get; set; }

        /// <summary>
        /// Gets and sets the resource type.
        /// </summary>
        public ResourceType ResourceType { get; set; }
        
        
        /// <summary>
        /// Gets or sets the resource source.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets Action type.
        /// </summary>
        public string ActionType { get; set; }

        /// <summary>
        /// Gets or sets OverrideType.
        /// </summary>
        public DesiredStateManagement.Entity.Overrides.OverrideType OverrideType { get; set; }

        /// <summary>
        /// Gets or sets Resource Version.
        /// </summary>
        public string Version { get; set; }
    }
}
