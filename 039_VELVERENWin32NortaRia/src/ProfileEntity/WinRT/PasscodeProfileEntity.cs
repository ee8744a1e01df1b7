/*
 * Holds passcode profile settings: complexity, history, minimum and maximum age, length,
 * reversible storage and an expiry value kept as a string. It also holds account and screen
 * lockout values in two small nested classes. The constructor creates both nested objects, so a
 * new entity starts with non-null lockout settings.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
	public class PasscodeProfileEntity : BaseProfileEntity
	{
		public bool DevicePasswordComplexity { get; set; }

		public int PasswordHistory { get; set; }

		public int MaximumPasswordAge { get; set; }

		public int MinimumPasswordAge { get; set; }

		public int MinimumPasswordLength { get; set; }

		public bool ReversibleEncryptionForPasswordStorage { get; set; }

		public AccountLockout AccountLockout { get; set; }

		public ScreenLockout ScreenLockout { get; set; }

		public string ExpirePassword { get; set; }

		public PasscodeProfileEntity()
		{
			AccountLockout = new AccountLockout();
			ScreenLockout = new ScreenLockout();
		}
	}
	public class AccountLockout
	{
		public int LockoutThreshold { get; set; }
	}
	public class ScreenLockout
	{
		public int LockoutDuration { get; set; }
	}
}
