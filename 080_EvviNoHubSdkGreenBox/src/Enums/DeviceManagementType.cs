namespace EvviNo.Hub.Sdk.GreenBox.Enums
{
    /// <summary>
    /// The Device Enrollment Type
    /// </summary>
    public enum DeviceManagementType
    {
        /// <summary>
        /// The device type is unknown/could not be determined
        /// </summary>
        UNKNOWN,

        /// <summary>
        /// Used to describe a native managed device (iOS, Android, WinRT, Windows Device Import and Mac)
        /// </summary>
        MDM,

        /// <summary>
        /// Used to describe a VMobile managed device (VMobile, BlackBerry Ent Services, device side Windows Phone app, VMobile on Device app)
        /// </summary>
        CONTAINER = 2,

        /// <summary>
        /// The explicit value 100 stays fixed when members are added after CONTAINER, so anything
        /// that stores or compares this enum by number keeps matching.
        /// </summary>
        THIN_APPS = 100
    }
}
