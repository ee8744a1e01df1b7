namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Profile assignment type determines how profiles are assigned
    /// </summary>
    public enum ProfileAssignmentType
    {
        /// <summary>
        /// Auto assign to the devices when they enroll
        /// </summary>
        AUTO = 1,

        /// <summary>
        /// Profile assignment can be set by the admin
        /// </summary>
        CUSTOM = 2,
        /// <summary>
        /// Profile needs to be pushed by the admin
        /// </summary>
        OPTIONAL = 3,
        /// <summary>
        /// The end user is notified and can decide to accept or defer the change
        /// </summary>
        INTERACTIVE = 4,
        /// <summary>
        /// Profile to be used for compliance purpose only,
        /// profile is not applied to device.
        /// </summary>
        COMPLIANCE = 5
    }
}
