using LanvaRen.UEM.Extensions.Json;
using System;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Resource
{
    /// <summary>
    /// Resource status model.
    /// </summary>
    [Serializable]
    public class ResourceStatus
    {
        /// <summary>
        /// Gets or sets the resource unique identifier.
        /// </summary>
        public Guid ResourceUuid { get; set; }

        /// <summary>
        /// Gets or sets the resource name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the resource action status.
        /// </summary>
        public ResourceActionStatus ResourceActionStatus { get; set; }

        /// <summary>
        /// Gets or sets the resource action type.
        /// </summary>
        public ResourceActionType Action { get; set; }
    }
}
