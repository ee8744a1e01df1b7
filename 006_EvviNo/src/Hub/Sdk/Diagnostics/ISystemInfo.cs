using EvviNo.Hub.Sdk.Enums;

namespace EvviNo.Hub.Sdk.Diagnostics
{
    /// <summary>
    /// This interface defines the system info for a device.
    /// </summary>
    public interface ISystemInfo
    {
        /// <summary>
        /// Gets the device family.
        /// </summary>
        string DeviceFamily { get; }

        /// <summary>
        /// Gets the device form.
        /// </summary>
        string DeviceForm { get; }

        /// <summary>
        /// Gets the device manufacturer.
        /// </summary>
        string DeviceManufacturer { get; }

        /// <summary>
        /// Gets the device model.
        /// </summary>
        string DeviceModel { get; }

        /// <summary>
        /// Gets the product name.
        /// </summary>
        string SystemProductName { get; }

        /// <summary>
        /// Gets the device type.
        /// </summary>
        DeviceType DeviceType { get; }

        /// <summary>
        /// Gets the machine name.
        /// </summary>
        string MachineName { get; }

        /// <summary>
        /// Gets the OS name.
        /// </summary>
        string OsName { get; }

        /// <summary>
        /// Gets the OS version.
        /// </summary>
        string OsVersion { get; }
    }
}
