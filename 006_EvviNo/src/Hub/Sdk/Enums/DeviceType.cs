using System.Xml.Serialization;

namespace EvviNo.Hub.Sdk.Enums
{
    /// <summary>
    ///     The device type.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        ///     The Windows Phone device type.
        /// </summary>
        [XmlEnum("8")]
        WindowsPhone = 8,

        /// <summary>
        ///     The Windows Phone 8.0 general release device type.
        /// </summary>
        [XmlEnum("11")]
        WindowsPhone8 = 11,

        /// <summary>
        ///     The Windows 10 UWP device type.
        /// </summary>
        [XmlEnum("12")]
        WinRT = 12
    }
}
