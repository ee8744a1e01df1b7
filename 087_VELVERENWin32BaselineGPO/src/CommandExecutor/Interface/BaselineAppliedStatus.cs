namespace VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface
{
    /// <summary>
    /// Result of applying a baseline.
    /// </summary>
    public enum BaselineAppliedStatus
    {
        /// <summary>
        /// The three values are assigned explicitly, so a stored or reported integer maps to the
        /// same status even if the members are reordered.
        /// </summary>
        AlreadyApplied = 0,
        SuccessfullyApplied = 1,
        FailedToApply = 2
    }
}
