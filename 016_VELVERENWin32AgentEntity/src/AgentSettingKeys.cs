/*
 * Defines the base list of agent setting names as public const strings: identity and enrollment,
 * authentication tokens, disk encryption state, signed-in user details, workflow and sync markers,
 * and sampling intervals. The derived AgentSettingsKeys class adds more names on top, so every key
 * here is also reachable through it. Each value is the exact name a setting is stored and found
 * under, and several differ from their identifiers in text or casing. Because const values are
 * copied into callers at build time, a changed value reaches only rebuilt assemblies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVEREN.Win32.Agent.Entity
{
    /// <summary>
    /// Summary description for AgentSettingKeys.
    /// </summary>
    public class AgentSettingKeys
    {
        /// <summary>
        /// Udid and UdidKey are two separate entries, and Uuid and DeviceUuid further down are two
        /// more; none of the four share text.
        /// </summary>
        public const string HostName = "HostName";
        public const string UdidKey = "UdidKey";
        public const string Udid = "Udid";
        /// <summary>
        /// Ota is stored under upper-case OTA, so identifier casing is not key casing.
        /// </summary>
        public const string Ota = "OTA";
        public const string DeviceServicesUrl = "DeviceServicesUrl";
        public const string GroupId = "GroupId";
        /// <summary>
        /// Hmac is stored under HMAC, and HMacAuthenticationToken and ApaHMacAuthenticationToken
        /// are further distinct keys, not aliases of it.
        /// </summary>
        public const string Hmac = "HMAC";
        public const string AwAuthenticationCertificate = "AWAuthenticationCertificate";
        public const string AwAuthenticationToken = "AWAuthenticationToken";
        public const string IsEulaAcceptanceRequired = "IsEulaAcceptanceRequired";
        /// <summary>
        /// UserId is stored under UserID, with an upper-case D.
        /// </summary>
        public const string UserId = "UserID";
        public const string HmacResponseDescription = "HMACResponseDescription";

        /// <summary>
        /// No unit is given for this interval, unlike later interval keys whose comments name
        /// seconds or milliseconds.
        /// </summary>
        public const string Win32DataSampleInterval = "Win32DataSampleInterval";
        public const string IsAiWatchEncrypted = "IsAiWatchEncrypted";
        public const string DynamicGuid = "DynamicGuid";
        public const string DynamicSalt = "DynamicSalt";
        /// <summary>
        /// The identifiers are lower case after the first letter, but the stored text is
        /// AdminUserName and AdminDomain.
        /// </summary>
        public const string Adminusername = "AdminUserName";
        public const string Admindomain = "AdminDomain";
        public const string PlatformType = "PlatformType";
        public const string HMacAuthenticationToken = "HMacAuthenticationToken";

        /// <summary>
        /// This flag is used by APA, do not remove.
        /// </summary>
        public const string ApaHMacAuthenticationToken = "ApaHMacAuthenticationToken";
        /// <summary>
        /// Its text is ServerVersion, while the derived class's ServerVersion constant is stored
        /// under AwServerVersion, so the two names cross over.
        /// </summary>
        public const string AwServerVersion = "ServerVersion";
        public const string DSMGetResourcesApiVersion = "DSMGetResourcesApiVersion";
        /// <summary>
        /// This key is used by APA to read DRANERIO server address.
        /// </summary>
        public const string ApaAcmServer = "DRANERIOClient.ACMServer";

        /// <summary>
        /// This key is used by APA to read DRANERIO port number.
        /// </summary>
        public const string ApaAcmPort = "DRANERIOClient.ACMPort";

        public const string InitializationStatus = "InitializationStatus";
        public const string PasswordExpired = "PasswordExpired";
        /// <summary>
        /// This flag is to register if the credential profile installation is in progress. 
        /// </summary>
        public const string CredentialProfileInProgress = "CredentialProfileInProgress";
        /// <summary>
        /// From here the BitLocker state is split across many separate keys: presence, profile id,
        /// event-sample flags, protector ids, suspend and resume flags and a reboot count.
        /// </summary>
        public const string BitLockerProfilePresent = "BitLockerProfilePresent";
        public const string PolicyApplyOrder = "PolicyApplyOrder";
        public const string IsDeviceReassignmentPaused = "IsDeviceReassignmentPaused";
        public const string AutoConfigureLocationGroup = "AutoConfigureLocationGroup";
        public const string Uuid = "Uuid";

        /// <summary>
        /// The plain and ToGo event-sample flags are separate entries, so each keeps its own state.
        /// </summary>
        public const string BitlockerProfileUniqueId = "BitlockerProfileUniqueId";        
        public const string BitlockerEventSampleSent = "BitlockerEventSampleSent";
        public const string BitlockerToGoEventSampleSent = "BitlockerToGoEventSampleSent";
        /// <summary>
        /// The text EnableBitLockerToGoSupport matches an EncryptionDetails property name, not the
        /// identifier BitLocker2GoFeatureFlag.
        /// </summary>
        public const string BitLocker2GoFeatureFlag = "EnableBitLockerToGoSupport";
        public const string RestServerInitialized = "RestServerInitialized";
        /// <summary>
        /// This flag is used to store the information related to the port where the REST application availabilty is checked.  This port no. is set dynamically.
        /// </summary>
        public const string FlexServerPort = "FlexServerPort";
        public const string LoggedInUserSid = "LoggedInUserSid";
        public const string LoggedInUserUpn = "LoggedInUserUpn";
        public const string BitLockerPrepSuccess = "BitLockerPrepSuccess";
        public const string BitLockerStartupPinFailure = "BitLockerStartupPinFailure";
        /// <summary>
        /// The stored text ends in upper-case ID, while BitlockerPassphraseId on the next line ends
        /// in Id.
        /// </summary>
        public const string TpmAndPinProtectorId = "TpmAndPinProtectorID";
        public const string BitlockerPassphraseId = "BitlockerPassphraseId";
        public const string IsBitlockerProfileBeingInstalled = "IsBitlockerProfileBeingInstalled";
        /// <summary>
        /// This is added for supporting the device status if the bitlocker profile policy was enhanced by applying the updated GPOs
        /// </summary>
        public const string IsBitlockerProfileEnhanced = "IsBitlockerProfileEnhanced";
        public const string BitLockerNumericalPassword = "BitLockerNumericalPassword";
        /// <summary>
        /// This is added for supporting the Suspend/Resume of Device encryption.
        /// </summary>
        public const string IsBitlockerSuspended = "IsBitlockerSuspended";
        /// <summary>
        /// Schedule-driven suspension has its own flag beside IsBitlockerSuspended, and
        /// IsBitlockerResumed is another, so the three can hold different values at once.
        /// </summary>
        public const string IsBitlockerSuspendedBySchedule = "IsBitlockerSuspendedBySchedule";
        /// <summary>
        /// Pairs by name with AgentConstants.AllowCheckoutToLoggedInUserArgument, whose text is the
        /// upper-case ASSIGNTOLOGGEDINUSER, a different string.
        /// </summary>
        public const string AllowCheckoutToLoggedInUser = "AllowCheckoutToLoggedInUser";
        public const string ThirdPartyRemoteManagementEnvironmentName = "ThirdPartyRemoteManagementEnvironmentName";
        public const string ThirdPartyRemoteManagementHostName = "ThirdPartyRemoteManagementHostName";
        public const string DpaApiUrl = "DpaApiUrl";
        public const string DpaEventProxyV2Url = "DpaEventProxyV2Url";
        public const string MonitorTPMStatus = "MonitorTPMStatus";
        public const string DeviceOwnershipId = "DeviceOwnershipId";

        /// <summary>
        /// This flag is for migrating the Offline Domain Join user/machine group to device ownership group.
        /// </summary>
        public const string EnableOfflineDomainJoin = "EnableOfflineDomainJoin";

        /// <summary>
        /// Used by ScheduleBasedSyncService for storing syncing status with server.
        /// See <see cref="VELVEREN.Common.CredentialProfileInstaller.WorkflowNotificationCredentialProfile.SyncWorkflowAndApplicationDependencies" />
        /// </summary>
        public const string WorkflowInitialSyncStatus = "WorkflowInitialSyncStatus";

        /// <summary>
        /// A sync status kept apart from WorkflowInitialSyncStatus, so the two syncs are recorded
        /// on their own.
        /// </summary>
        public const string ApplicationDependencySyncStatus = "ApplicationDependencySyncStatus";

        /// <summary>
        /// Timeout for verifying if intel client module command is already fired and yet to be executed
        /// </summary>
        public const string IntelClientModuleNextExecution = "IntelClientModuleNextExecution";

        /// <summary>
        /// It contains evaluated value of .
        /// It should contain the attribute value from Domain Joined User Object as specified on server for Domain User Samples.
        /// </summary>
        public const string ADUserUniqueAttribute = "ADUserUniqueAttribute";

        /// <summary>
        /// A retry counter key and a discovery-result key that share the prefix of the
        /// next-execution key above.
        /// </summary>
        public const string IntelRetryAttempt = "IntelRetryAttempt";
        public const string IntelClientDiscoveryResult = "IntelClientDiscoveryResult";

        #region Baseline enforcement
        /// <summary>
        /// Applied Baseline SG-id etc
        /// </summary>
        public const string AppliedBaselineStatusHash = "AppliedBaselineStatusHash";
        #endregion

        //Telemetric scenario
        public const string GoogleConditionalAccessEnabled = "GoogleConditionalAccessEnabled";

        /// <summary>
        /// Pending and last applied policy ids are separate keys, so both can hold values at the
        /// same time.
        /// </summary>
        public const string DeemPendingPolicyId = "DeemPendingPolicyId";
        public const string LastAppliedPolicyId = "LastAppliedPolicyId";
        public const string BitlockerPendingUserInput = "BitlockerPendingUserInput";
        public const string IsMultiUserDevice = "IsMultiUserDevice";

        /// <summary>
        /// This key is used to skip performing migration from WindowsX86MDMEnroll to WindowsX86MDMCService.
        /// It is intended only for troubleshooting purpose.
        /// </summary>
        public const string SkipMigrationCommand = "SkipMigrationCommand";
        public const string IsDeviceReassignmentCommandReceived = "IsDeviceReassignmentCommandReceived";
        public const string IsBitlockerResumed = "IsBitlockerResumed";
        /// <summary>
        /// A count under its own key; its text carries no unit.
        /// </summary>
        public const string BitLockerPendingRebootCount = "BitLockerPendingRebootCount";
        /// <summary>
        /// This key is supported for passing the control to the user to display the message or not 
        /// </summary>
        public const string IsDisplayAuthenticationScreenMessage = "IsDisplayAuthenticationScreenMessage";
        /// <summary>
        /// This key is supported for passing the user hint message to display the message or not 
        /// </summary>
        public const string AuthenticationHintMessage = "AuthenticationHintMessage";

        public const string DeviceUuid = "DeviceUuid";

        /// <summary>
        /// It is the schedule interval sample for fetching the Installed Certificate List. Unit will be in Seconds
        /// </summary>
        public const string CertificateListSampleInterval = "CertificateListSampleInterval";
        /// <summary>
        /// Represents the port number for application communication
        /// </summary>
        public const string CommunicationPort = "CommunicationPort";
        /// <summary>
        /// This key will determine if privacy screen needs to be shown
        /// </summary>
        public const string ShowPrivacyScreen = "ShowPrivacyScreen";
        /// <summary>
        /// This flag sets the device and employee opt in to collect analytics
        /// </summary>        
        public const string CollectAnalytics = "CollectAnalytics";
        public const string PrivacyLink = "PrivacyLink";
        /// <summary>
        /// This flag is used to store the SHA value of TPM PCR 1 value at the time of device encryption.
        /// </summary>
        public const string TPMPCR1Value = "TPMPCR1Value";
        /// <summary>
        /// This flag is used to store the Bitlocker password to access the Fixed for Removable drives.
        /// </summary>
        public const string BiosPassword = "BiosPassword";
        public const string Ws1StoreAppRemoved = "Ws1StoreAppRemoved";

        #region Sampling Interval related keys

        /// <summary>
        /// It is the schedule interval for fetching the Installed applications on the device
        /// </summary>
        public const string ExtendedDeviceInventoryDataCollectionInterval = "ExtendedDeviceInventoryDataCollectionInterval";

        /// <summary>
        ///  Sample interval for Carbon Black install sensors.
        /// </summary>
        public const string InstallCbSensorSampleKey = "InstallCbSensorSampleKey";

        /// <summary>
        /// It is the schedule interval for fetching the updates samples including the policy interval also. Unit will be in milliseconds
        /// </summary>
        public const string WindowsUpdateSampleInterval = "WindowsUpdatesPolicyInterval";
        /// <summary>
        /// It is the schedule interval for fetching the Ema samples. Unit will be in milliseconds
        /// </summary>
        public const string IntelEmaSampleInterval = "IntelEmaSampleInterval";
        /// <summary>
        /// It is the schedule interval for fetching the WorkflowStepStatusReportingTask
        /// </summary>
        public const string WorkflowStepStatusReportInterval = "WinRTWorkflowStepStatusReportingInterval";
        /// <summary>
        /// None of these four keys states a unit, while WindowsUpdateSampleInterval, stored as
        /// WindowsUpdatesPolicyInterval, and the EMA key say milliseconds and
        /// CertificateListSampleInterval says seconds, so units differ across keys.
        /// </summary>
        public const string WinRTDsmSyncInterval = "WinRTDsmSyncInterval";
        /// <summary>
        /// AgentConstants has a DefaultSfdInstallRetryInterval of 5 with the same base name.
        /// </summary>
        public const string SfdInstallRetryInterval = "SfdInstallRetryInterval";
        public const string WindowsServerFeaturesSampleInterval = "WindowsServerFeaturesSampleInterval";
        public const string WindowsServicesSampleInterval = "WindowsServicesSampleInterval";
        /// <summary>
        /// It is the schedule interval for fetching the Sensor Sync samples.
        /// </summary>
        public const string SensorSyncInterval = "SensorSyncInterval";

        /// <summary>
        /// It provides the Scan Interval for the SFD status changes during SFD in progress state.
        /// </summary>
        public const string BaselineSampleV2Interval = "BaselineSampleV2Interval";

        /// <summary>
        /// It is the time duration to wait before reporting success of offline domain join step.
        /// Applicable only in following scenarios:-
        /// 1. If computer domain join step is on ETE - QR code or smart glass.
        ///     In such scenarios, some device may require a restart for successful ODJ.
        /// </summary>
        public const string WorkflowOfflineDomainJoinStepCompletionDelay = "WorkflowOfflineDomainJoinStepCompletionDelay";

        /// <summary>
        /// The last pending reboot when domain join succeeded, used in schedule-based step completion
        /// </summary>
        public const string LastDomainJoinPendingReboot = "LastDomainJoinPendingReboot";
        /// <summary>
        /// Two enrollment markers, one for a scheduled sync and one for enrollment without a user
        /// session.
        /// </summary>
        public const string EnrollmentDsmSyncScheduled = "EnrollmentDsmSyncScheduled";
        public const string HubOnlyEnrollmentWithoutUserSession = "HubOnlyEnrollmentWithoutUserSession";

        #endregion Sampling Interval related keys
    }
}
