namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Entity used for filtering.
    /// </summary>
    public class QueryFilterWithSourceAttributeModel
    {
        /// <summary>
        /// Gets or sets QueryFilterAttribute.
        /// </summary>
        public QueryFilterAttributeModel QueryFilterModel { get; set; }

        /// <summary>
        /// Gets or sets Source Enum.
        /// </summary>
        public Source Source { get; set; }
    }
}
