using EvviNo.Hub.Sdk.GreenBox.Enums;
using EvviNo.Hub.Sdk.Settings;

namespace EvviNo.Hub.Sdk.GreenBox.Settings
{
    /// <summary>
    /// Green Box settings
    /// </summary>
    /// <seealso cref="EvviNo.Hub.Sdk.Settings.IDeviceSettings" />
    public interface IGreenBoxSettings : IDeviceSettings
    {
        /// <summary>
        /// This could be the VIDM idp or a 3rd party idp but the value isn't used in the GB workflow.
        /// </summary>
        /// <value>
        /// The authentication provider.
        /// </value>
        AuthenticationProvider AuthenticationProvider { get; set; }

        /// <summary>
        /// This is a user provided idp that is required to take 2FA shortcut based logins
        /// </summary>
        /// <value>
        /// The idp.
        /// </value>
        string Idp { get; set; }
    }
}
