using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Entity used for filtering.
    /// </summary>
    public class QueryFilterWithResourceAttributeModel
    {
        /// <summary>
        /// Gets or sets QueryFilterAttribute.
        /// </summary>
        public QueryFilterAttributeModel QueryFilterModel { get; set; }

        /// <summary>
        /// Gets or sets ResourceUUID.
        /// </summary>
        public Guid ResourceUuid { get; set; }
    }
}
