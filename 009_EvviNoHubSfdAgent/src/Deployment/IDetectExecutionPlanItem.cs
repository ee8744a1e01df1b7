namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Defines a detect execution plan item.
    /// </summary>
    public interface IDetectExecutionPlanItem
    {
        /// <summary>
        /// Gets or sets a flag indicating the action of the plan's execution record is detection.
        /// </summary>
        bool IsDetection { get; set; }
    }
}
