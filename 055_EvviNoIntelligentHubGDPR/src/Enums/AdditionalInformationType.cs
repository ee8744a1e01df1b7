/*
 * Names each kind of information the privacy pages can describe. Each member carries an
 * AdditionalInfo attribute with its title, content and icon name. PrivacyDetailsItemContent looks
 * a member up by name and turns these values into display text and an image path.
 */
namespace EvviNo.IntelligentHub.GDPR.Enums
{
    public enum AdditionalInformationType
    {
        /// <summary>
        /// Every member needs this attribute. PrivacyDetailsItemContent reads the attribute's
        /// properties without a null check, so a new member without one would throw a
        /// NullReferenceException there.
        /// </summary>
        [AdditionalInfo("Unknown", "Unknown", "unknown")]
        Unknown,

        [AdditionalInfo("Calendar", "Calendar_Content", "icon_calendar")]
        Calendar,

        [AdditionalInfo("Contacts", "Contacts_Content", "icon_contacts")]
        Contacts,

        [AdditionalInfo("Photos", "Photos_Content", "icon_photos")]
        Photos,

        [AdditionalInfo("Camera", "Camera_Content", "icon_camera")]
        Camera,

        [AdditionalInfo("LocationServices", "LocationServices_Content", "icon_location")]
        LocationServices,

        [AdditionalInfo("Notifications", "Notifications_Content", "icon_notifications")]
        Notifications,

        /// <summary>
        /// Three members use the icon_device image, so their entries show the same icon.
        /// </summary>
        [AdditionalInfo("DeviceHardware", "DeviceHardware_Content", "icon_device")]
        DeviceHardware,

        [AdditionalInfo("UserInformation", "UserInformation_Content", "icon_user")]
        UserInformation,

        [AdditionalInfo("AppInformation", "AppInformation_Content", "icon_apps")]
        AppInformation,

        [AdditionalInfo("Diagnostics", "Diagnostics_Content", "icon_diagnostics")]
        Diagnostics,

        [AdditionalInfo("DigitalEmployeeExperience", "DigitalEmployeeExperience_Content", "icon_digitalexperience")]
        DigitalEmployeeExperience,

        [AdditionalInfo("IntelDeviceHealth", "IntelDeviceHealth_Content", "icon_device")]
        IntelDeviceHealth,

        [AdditionalInfo("ChipToCloud", "ChipToCloud_Content", "icon_device")]
        ChipToCloud,
    }
}
