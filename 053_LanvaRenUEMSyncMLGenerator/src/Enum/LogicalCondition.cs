namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    /// UEM uses only below conditions
    /// 1. End
    /// 2. And
    /// </summary>
    public enum LogicalCondition
    {
        /// <summary>
        /// Zero value, used when no condition is set.
        /// </summary>
        Unknown,
        End,
        And,
        Or
    }
}
