using EvviNo.Hub.Sdk.Enums;

namespace EvviNo.Hub.Sdk.Settings
{
    /// <summary>
    /// This interface represents the device settings.
    /// </summary>
    public interface IDeviceSettings
    {
        /// <summary>
        /// Gets or sets the device UDID.
        /// </summary>
        /// <remarks>
        /// Setting this value to null will remove it from the storage.
        /// </remarks>
        string DeviceUdid { get; set; }

        /// <summary>
        /// Gets or sets the MDM UDID.
        /// </summary>
        /// <remarks>
        /// This value is only needed for MDM enrollments.
        /// Setting this value to null will remove it from the storage.
        /// </remarks>
        string MdmUdid { get; set; }

        /// <summary>
        /// Gets the UDID of the device (or MDM UDID if set).
        /// </summary>
        /// <remarks>
        /// If the MDM UDID is set, this will return whatever is set to object.MdmUdid.
        /// If the MDM UDID is not set, this will return whatever is set to object.DeviceUdid.
        /// </remarks>
        string Udid { get; }

        /// <summary>
        /// Gets or sets the authentication source of the current session.
        /// </summary>
        AuthenticationSource AuthenticationSource { get; set; }

        /// <summary>
        /// Gets the app bundle id.
        /// </summary>
        string BundleId { get; }

        /// <summary>
        /// Gets or sets the Xsrf token.
        /// </summary>
        string XsrfToken { get; set; }

        /// <summary>
        /// Gets or sets the User Agent string.
        /// </summary>
        string UserAgent { get; set; }
    }
}
