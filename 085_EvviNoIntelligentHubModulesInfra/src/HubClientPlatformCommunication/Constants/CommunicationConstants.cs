/*
 * Gathers the fixed names that hub messaging shares: message names, two pipe names, cache and
 * settings keys, and one Version value. Each const string is copied into every assembly that uses
 * it when that assembly is compiled, so editing one means rebuilding those callers too.
 */
using System;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Constants
{
    public static class CommunicationConstants
    {
        public const string Deployment_Operations = "AppOperations";
        public const string Applications = "Apps";
        public const string ApplicationsV2 = "AppsV2";
        public const string Show_BitLocker = "Evteto.Hub.Bitlocker";
        public const string Validated_Success = "Evteto.Hub.ValidationSuccess";
        public const string Enrollment_Header = "Evteto.Hub.Enrollment";
        public const string App_Sync = "Evteto.Hub.Sync";
        public const string DSM_Sync = "LORDADEX.Hub.DSM.Sync";
        public const string Close_App = "Evteto.Hub.CloseApp";
        public const string HubAgentPipeName = "TaskSchedulerIpcProcessor";
        public const string HubHostPipeName = "EvteTo.Hub.HubHostPipe";

        public const string Checkout_Complete = "Evteto.Hub.CheckoutComplete";
        public const string ResourceEventName = "LORDADEX.Hub.Audit";
        public const string OnboardingType = "ONBOARDING";
        public const string App_Alive = "Evteto.Hub.AppAlive";
        public const string HubConfigurationsCache = "HubConfigurations";
        public const string CatalogEnabled = "CatalogEnabled";
        public const string PeoAlreadyViewed = "PeoAlreadyViewed";
        public const string SfdVersionRequestName = "RequestSfdVersion";
        public const string FocusedEnrollmentLockdown = "LORDADEX.Hub.FocusedEnrollmentLockdown";
        public const string All = "*";
        public const string Last_Sync_DateTime = "last_sync_datetime";
        public const string BadgeCount = "BadgeCount";
        /// <summary>
        /// Declared static readonly instead of const, so the value is read at run time and callers
        /// see a change without being rebuilt.
        /// </summary>
        public static readonly string DownloadProgress = "AppDownload";
        public readonly static Version SFDVersion_2506_2 = new(25, 6, 2, 0);
    }
}
