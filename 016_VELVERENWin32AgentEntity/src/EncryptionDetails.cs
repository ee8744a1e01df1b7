/*
 * Carries one disk-encryption profile as plain properties: encryption type and file-container
 * options, BitLocker authentication and password rules, recovery key storage and rotation, manual
 * and scheduled suspend settings, and removable-drive options. Schedule times use
 * WindowsTimePeriodModel, whose ScanTimeValue turns a clock time into minutes past midnight and
 * back. Some property names are also the text of keys elsewhere: IsBitlockerProfileEnhanced and
 * EnableBitLockerToGoSupport in AgentSettingKeys, and SystemEncryptionOnUnenrollment in
 * ProfileConstants.RetainEncryption. Renaming such a property breaks that text match.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity
{
	/// <summary>
	/// Only StoreRecoveryKey and SuspendBitlockeUntilTpmIsInitialized are nullable bools, so only
	/// they can hold null beside true and false. The lists, the two schedule time objects and every
	/// string start as null until assigned, and int settings such as EncryptionMethod and
	/// MinimumPasswordLength start at zero; AgentConstants has ints of the same type named
	/// DefaultEncryptionMethod and DefaultMinPasswordLength. ScheduledSelectedDaysOfTheWeek,
	/// CustomSuspendStartTimeList and CustomSuspendEndTimeList are separate lists, and nothing in
	/// this class keeps their lengths in step.
	/// </summary>
	public class EncryptionDetails
	{
		/// <summary>
		/// Type of Encryption.
		/// </summary>
		public EncryptionType EncryptionType { get; set; }

		/// <summary>
		/// Full path and file name of file container if the container does not exists, the encryption agent will create it.
		/// </summary>
		public string FileContainerPath { get; set; }

		/// <summary>
		/// Size of the file container.  This will only apply in instances where a file container does not exist that the encryption agent can use for the first time.//set as string.empty...
		/// </summary>
		public int FileContainerSizeInMb { get; set; }

		/// <summary>
		/// Drive letter to which the File Container mounts the virtual partition.  Mount Drive must be explicitly specified
		/// </summary>
		public string MountDrive { get; set; }

		/// <summary>
		/// Encryption Id to store status of encryption and the corresponding key which is to be used for access
		/// </summary>
		public string ProfileId { get; set; }

		/// <summary>
		/// Group Id specific to the encryption profile
		/// </summary>
		public string ProfileGroupId { get; set; }

		/// <summary>
		/// Encryption profile name
		/// </summary>
		public string ProfileName { get; set; }

		/// <summary>
		/// To convert the File container type to ISO
		/// </summary>
		public string IsoFileBackUpPath { get; set; }

		/// <summary>
		/// Default Bit locker encryption which is committed to server
		/// </summary>
		public string PrimaryEncryption { get; set; }

		/// <summary>
		/// To store the recovery key
		/// </summary>
		public bool? StoreRecoveryKey { get; set; }

		/// <summary>
		/// To say that authentication is needed to boot or not
		/// </summary>
		public bool EnforceAuthenticationPin { get; set; }

		/// <summary>
		/// To say the type of suspend if any is being applied.
		/// </summary>
		public SuspendBitlockerTypeEnum SuspendBitlockerType { get; set; }

		#region Schedule Base suspend

		/// <summary>
		/// Indicates the scheduled suspend start time
		/// </summary>

		public WindowsTimePeriodModel ScheduledSuspendStartTime { get; set; }

		/// <summary>
		/// Indicates the scheduled suspend end time
		/// </summary>
		public WindowsTimePeriodModel ScheduledSuspendEndTime { get; set; }

		/// <summary>
		///  Indicates the bitlocker repeat type DAILY, WEEKLY or ONCE
		/// </summary>
		public ScheduleBitlockerSuspendRepeatTypeEnum ScheduledBitlockerRepeatType { get; set; }

		/// <summary>
		///  This holds the days of the week to repeat the suspend.. eg: Thursday, 2023-09-29 18:30:00 +0000
		/// </summary>
		public List<int> ScheduledSelectedDaysOfTheWeek { get; set; }

		/// <summary>
		/// This holds the actual start time of the ScheduleBased suspend. (use this data and schedule now, juts keep this in mind)
		/// </summary>
		public List<System.DateTime> CustomSuspendStartTimeList { get; set; }

		/// <summary>
		/// This holds the actual end time of the ScheduleBased suspend. (use this data and schedule now, juts keep this in mind)
		/// </summary>
		public List<System.DateTime> CustomSuspendEndTimeList { get; set; }

		#endregion

		/// <summary>
		/// This flag and the three after it, and ShouldEnforceProtectorsInRegistry at the end, are
		/// set to false explicitly, which is already the default for a bool, so a new instance
		/// reads false for them just as for the bools with no initializer. The removable-drive
		/// length, method and used-space values are separate from the system ones, so
		/// BitLockerToGoMinPasswordLength and MinimumPasswordLength can differ.
		/// </summary>
		public bool EnableBitlockerSuspend { get; set; } = false;

		/// <summary>
		/// Flag indicating the status of whether the server is sending a new startup password for rotation on the next device check in.
		/// </summary>
		public bool AllowRecoveryKeyRotation { get; set; } = false;

		/// <summary>
		/// Flag to indicate weather Removable devices need to be encrypted or not.
		/// </summary>
		public bool EncryptRemovableDevices { get; set; } = false;

		/// <summary>
		/// indicates encryption will take efforts to encrypt used space when its true else encrypt problematic areas like used space, physical disk data which holds info about drive.
		/// </summary>
		public bool UsedSpaceEncryption { get; set; } = false;

		/// <summary>
		/// URL where the recovery key is to be stored.
		/// </summary>
		public string RecoveryKeyUrl { get; set; }

		/// <summary>
		/// Auth mode Tpm-Password-Pin
		/// </summary>
		public BitlockerAuthenticationModeType AuthenticationMode { get; set; }

		/// <summary>
		/// Minimum password length for set on system encryption.
		/// </summary>
		public int MinimumPasswordLength { get; set; }

		/// <summary>
		/// Minimum pin length for set on system encryption.
		/// </summary>
		public int MinimumPinLength { get; set; }

		/// <summary>
		/// If selected use password if tpm not available
		/// </summary>
		public bool UsePasswordIfTpmNotAvailable { get; set; }

		/// <summary>
		/// If selected use password if tpm not available
		/// </summary>
		public bool CreateStaticBitLockerRecoveryKey { get; set; }

		/// <summary>
		///To switch to static recovery key.
		/// </summary>
		public string StaticRecoveryKey { get; set; }

		/// <summary>
		/// Recovery key rotation period .
		/// </summary>
		public int RecoveryKeyRotationPeriod { get; set; }

		/// <summary>
		/// Recovery key rotation period .
		/// </summary>
		public int RecoveryKeyGracePeriod { get; set; }

		/// <summary>
		/// Encryption method.
		/// </summary>
		public int EncryptionMethod { get; set; }

		/// <summary>
		/// print to log if method is not availablle.
		/// </summary>
		public bool FallBackToDefaultMethod { get; set; }

		/// <summary>
		/// Encryption Method.
		/// </summary>
		public bool RealTimeEnforcement { get; set; }

		/// <summary>
		/// suspend encryption until first protector is added. 
		/// </summary>
		public bool? SuspendBitlockeUntilTpmIsInitialized { get; set; }

		/// <summary>
		/// Choose encrypt during unenrollment if system drive is enrolled.
		/// </summary>
		public bool SystemEncryptionOnUnenrollment { get; set; }

		/// <summary>
		/// system drive encryption will suspend and resume using the latest policy changes applied.
		/// </summary>
		public bool IsBitlockerProfileEnhanced { get; set; }

		/// <summary>
		/// This property specified that admin can use startup pin while boot when device restarts it will supress.
		/// </summary>
		public bool IsEnhancedPinAllowedAtStartup { get; set; }

		/// <summary>
		/// This key is used to determine if the removable drives need to be Encrpted and decrypted
		/// </summary>
		public bool EnableBitLockerToGoSupport { get; set; }

		/// <summary>
		///  Holds policy related to minium bitlocker pin length for to-go feature.
		/// </summary>
		public int BitLockerToGoMinPasswordLength { get; set; }

		/// <summary>
		/// Holds poicy realted to bitlocker encryption method for to-go feature.
		/// </summary>
		public int BitLockerToGoEncryptionMethod { get; set; }

		/// <summary>
		/// empty for disk.
		/// </summary>
		public bool BitLockerToGoUsedSpaceEncryption { get; set; }

		/// <summary>
		/// This holds the flag for whether the legacy bitlocker configuration should continue or the new unified protector should be enforced on local registry path hklm/system/fvenotify
		/// </summary>
		public bool ShouldEnforceProtectorsInRegistry { get; set; } = false;

		/// <summary>
		/// This holds the flag loaded only for device context when continueing the scan with post configuration
		/// </summary>
		public bool LoadedOnlyDeviceContext { get; set; }
	}
}
