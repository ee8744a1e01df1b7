namespace EvviNo.Hub.Common.Enums
{
    /// <summary>
    /// Holds the status of the Enrolment.
    /// </summary>
    public enum EnrollmentState
    {
        /// <summary>
        /// Status is in Test Mode.
        /// </summary>
        Test = -1,

        /// <summary>
        /// Status is Not Started state.
        /// </summary>
        NotStarted = 0,
        /// <summary>
        /// Status is In progress state.
        /// </summary>
        InProgress = 1,
        /// <summary>
        /// Status is failure state.
        /// </summary>
        Failed = 2,
        /// <summary>
        /// Status is completed state.
        /// </summary>
        Completed = 3,
        /// <summary>
        /// Status is cached state.
        /// </summary>
        Cached = 4,
        DeferredEnrollmentStarted = 5,
        // Names the callers use for the members above.
        failed = Failed,
        Failure = Failed,
        Error = Failed,
        Success = Completed,
        Enrolled = Completed,
        NotEnrolled = NotStarted,
    }
}
