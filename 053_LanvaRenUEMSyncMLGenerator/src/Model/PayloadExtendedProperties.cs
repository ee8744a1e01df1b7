using System.Collections.Generic;
using LanvaRen.UEM.SyncML.Generator.Enum;

namespace LanvaRen.UEM.SyncML.Generator.Model
{
    /// <summary>
    /// This model is used to map the ColAppDepOptionsATAP.ExtendedProperties column data from GET SQL sprocs and
    /// dump it into "ExtendedProperties" string column data
    /// </summary>
    public class PayloadExtendedProperties
    {
        /// <summary>
        /// Defaults apply only through the property initializers below; the constructor does
        /// nothing.
        /// </summary>
        public PayloadExtendedProperties()
        {
        }

        /// <summary>
        /// The Assume Existence of Windows Package feature is known as Assume Management like iOS and Android
        /// </summary>
        public bool IsAssumeManagementEnabled { get; set; }

        /// <summary>
        /// If a package is assigned, but no bundle or policy exists on either the server or device,
        /// the Desired State Management flag determines whether to install the app on the device.
        /// </summary>
        public bool RequireDesiredStateManagement { get; set; }

        /// <summary>
        /// The SfD feature is known as employee owned like iOS and Android.
        /// </summary>
        public bool IsEmployeeOwned { get; set; }

        /// <summary>
        /// The flags below are independent bools; no combination is checked here.
        /// </summary>
        public bool CdnEnabled { get; set; }

        public bool IsSfdP2PEnabled { get; set; }

        public bool IsSfdP2PBranchCacheEnabled { get; set; }

        public bool IsConnectedProvisioningEnabled { get; set; }

        public string ConnectedProvisioningCacheServerDomain { get; set; }

        public string DeviceServicesUrl { get; set; }

        /// <summary>
        /// Free text, separate from the numeric ProcessorArchitecture; the two are not kept in sync
        /// here.
        /// </summary>
        public string AppArchitecture { get; set; }

        /// <summary>
        /// This has values of System.Runtime.InteropServices.ProcessorArchitecture, which is to be present in DataContigency->PhysicalAndFreeMemory->ProcessorArchitecture->Value.
        /// WARNING if these values ever change we also need to update the hub.
        /// .
        /// </summary>
        /// <remarks>
        /// Current set of values:
        /// Unknown	is 0
        /// X86 processor architecture is 1,
        /// MSIL processor architecture is 2,
        /// X64 processor architecture is 3,
        /// IA64 processor architecture is 4,
        /// Amd64 processor architecture is 9,
        /// Arm processor architecture is 5,
        /// Arm64 processor architecture is 12.
        /// </remarks>
        public int ProcessorArchitecture { get; set; }

        /// <summary>
        /// DEPRECATED: Only used on WPL tasks and assignment. Use ProtectionAgentSettingsJson instead
        /// </summary>
        public string RecoveryTokenForProtectionAgent { get; set; }



        /// <summary>
        /// May be null; only OfficeAppConfigData and ApplicationRelayMirrors have non-null
        /// defaults.
        /// </summary>
        public string CommandMessage { get; set; }

        /// <summary>
        /// Not filled while OfficeAppConfigData holds the temporary XML content.
        /// </summary>
        public string OfficeAppBlobGuId { get; set; }

        /// <summary>
        /// Hide notification messages and prompts if the end user chooses deferral option
        /// </summary>
        public bool HideNotifications { get; set; }

        /// <summary>
        /// Allow end users to \'postpone install for next restart\' on deadline.  MDM could not create </AllowRestartDeferral>
        /// </summary>
        public bool AllowDeferral { get; set; }

        /// <summary>
        /// Choose IntervelInMins option
        /// </summary>
        public bool UseUemDeferral { get; set; }

        /// <summary>
        /// This value used to calculate time between each task retries 
        /// </summary>
        public int DeferralInterval { get; set; }

        #region Deferral settings

        /// <summary>
        /// Kept as one string, so its format is a contract with whoever reads it.
        /// </summary>
        public string DeferralExitCodes { get; set; }

        /// <summary>
        /// Null means the value is unset, not zero deferrals.
        /// </summary>
        public int? MaxNoOfDeferrals { get; set; }

        public int? MaxDeferralDurationInDays { get; set; }

        public string DeferralMessageHeadline { get; set; }

        public string DeferralMessageContent { get; set; }

        #endregion

        /// <summary>
        /// Office apps xml file content is saved temporarily before LAPSE provides Blob Guid
        /// </summary>
        public string OfficeAppConfigData { get; set; } = string.Empty;

        /// <summary>
        /// List of blob GUIDs only used to send to the LAPSE group API
        /// </summary>
        public List<string> ApplicationRelayMirrors { get; set; } = new List<string>();

        /// <summary>
        /// These enum properties default to the enum's zero member.
        /// </summary>
        public KeepAppOnUnassignment KeepAppOnUnassignment { get; set; }

        public KeepAppOnEnterpriseWipe KeepAppOnEnterpriseWipe { get; set; }
    }
}
