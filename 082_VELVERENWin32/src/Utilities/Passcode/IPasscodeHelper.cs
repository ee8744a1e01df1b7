namespace VELVEREN.Win32.Utilities
{
    public interface IPasscodeHelper
    {
        /// <summary>
        /// Whether the logged-on user's account has a password.
        /// </summary>
        bool PasscodePresent { get; }

        bool IsInDomain();

        /// <summary>
        /// Whether the device's password policy holds the values of the agent's security profile (profile.cfg).
        /// </summary>
        bool CheckPasscodeComplianceWithProfile();

        /// <summary>
        /// Applies the password policy of the security template at the path.
        /// </summary>
        void UpdateLocalSecuritySettings(string profilePath);
    }
}
