namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Android device enrollment type.
    /// </summary>
    public enum AndroidDeviceEnrollmentType
    {
        /// <summary>
        /// Unknown (device enrollment type is not applicable for AOSP device 
        /// where AOSP device doesn't have google services)
        /// </summary>
        UNKNOWN = 0,

        /// <summary>
        /// LanvaRen MDM
        /// </summary>
        LANVAREN = 1,

        /// <summary>
        /// Avenger agent (for corporate owned device)
        /// </summary>
        AVENGER = 2,

        /// <summary>
        /// Android work
        /// </summary>
        ANDROID_WORK = 3,

        /// <summary>
        /// Android Management API (AMAPI)
        /// </summary>
        ANDROID_MANAGEMENT_API = 4,

        /// <summary>
        /// Legacy flow (postive control or manual assignment of adp_version 10, setting base
        ///              on morph v2 behavior) 
        /// </summary>
        LEGACY = 5,

        /// <summary>
        /// The APP_INSTALLED_AFW
        /// </summary>
        APP_INSTALLED_AFW = 6,
    }
}
