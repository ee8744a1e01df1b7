namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Android work enrollment mode.
    /// </summary>
    public enum AndroidWorkEnrollmentMode
    {
        /// <summary>
        /// None
        /// </summary>
        NONE = 0,

        /// <summary>
        /// Default
        /// </summary>
        DEFAULT = 1,

        /// <summary>
        /// Knox play for work mode
        /// </summary>
        KNOX_PLAY_FOR_WORK = 2,

        /// <summary>
        /// Profile owner mode
        /// </summary>
        PROFILE_OWNER = 3,

        /// <summary>
        /// Device owner mode
        /// </summary>
        DEVICE_OWNER = 4,

        /// <summary>
        /// Corporate owned personal enabled mode
        /// </summary>
        COPE = 5,

        /// <summary>
        /// Android open source project mode
        /// </summary>
        AOSP = 6,

        /// <summary>
        /// Enhanced work profile mode, also known as work profile on fully managed device
        /// </summary>
        ENHANCED_WORK_PROFILE = 7,
    }
}
