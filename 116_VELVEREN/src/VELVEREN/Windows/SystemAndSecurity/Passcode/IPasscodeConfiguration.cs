using System;

namespace VELVEREN.Windows.SystemAndSecurity.Passcode
{
    /// <summary>
    /// 
    /// The following password settings apply to Windows 10 Local user accounts.
    /// These settings can only be configured via Group Policy or Local Security Policy and cannot be configured via MDM.
    /// _ Minimum Password Age
    /// _ Maximum Password Age
    /// _ Minimum Password Length
    /// _ Password must meet complexity requirements
    /// _ Store passwords using Reversible Encryption
    /// _ Account Lockout Policies
    /// _ Account Lockout Duration
    /// _ Account Lockout Threshold
    /// Note that multi-factor authentication must be handled by Azure Active Directory.
    /// </summary>
    public interface IPasscodeConfiguration
    {
        void ApplyAccountLockoutPolicy(Int32 lockoutThreshold);

        void ApplyPasscodePolicy(
            Int32 minPinAge,
            Int32 maxPinAge,
            Int32 minLength,
            Boolean allowSimple,
            Int32 passcodeHistory,
            Boolean reversibleEncryption);

        void ApplyScreenLockoutPolicy(Int32 lockoutDuration);
    }
}
