namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Represents Device's current state in the Co-Managed lifecycle.
    /// </summary>
    public enum DeviceState
    {
        /// <summary>
        /// The device is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The device is thin app only.
        /// </summary>
        ThinAppOnly,

        /// <summary>
        /// The device is in container state.
        /// </summary>
        Container,

        /// <summary>
        /// The device needs to be unenrolled.
        /// </summary>
        NeedsToBeUnenrolled,

        /// <summary>
        /// The device needs to be enrolled.
        /// </summary>
        NeedsToBeEnrolled,

        /// <summary>
        /// The device is enrolled and managed by SfD.
        /// </summary>
        Enrolled,

        /// <summary>
        /// The device is in the process of deregistering container and registering as thin apps.
        /// </summary>
        ContainerNeedsToBeThinApps,

        /// <summary>
        /// The device is in the process of deregistering thin apps and registering as container.
        /// </summary>
        ThinAppsNeedsToBeContainer,

        /// <summary>
        /// The device which enrolled from container mode is now in the enrollment step up process.
        /// </summary>
        EnrollStepUpFromContainerMode,

        /// <summary>
        /// The device is blacklisted and cannot be enrolled again.
        /// </summary>
        BlackListed
    }
}
