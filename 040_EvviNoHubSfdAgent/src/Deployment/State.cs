namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// This state is used to keep track of operation statuses.
    /// </summary>
    /// <remarks>This must not be confused with <see cref="OperationStatus"/> which
    /// are bitmasks and as such are a superset of this enum due to the additional context
    /// that is included within the value e.g. failed, in-progress, success, etc.
    /// </remarks>
    public enum State : uint
    {
        /// <summary>
        /// Values are implicit, 0 to 3, and stored, so new entries go at the end.
        /// </summary>
        Unstarted = 0,
        InProgress,
        False,
        True,
    }
}
