/*
 * Holds the string keys used to look up feature flags and one registry setting, plus one
 * process-wide switch that code can change at run time.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag
{
    public static class FeatureConstants
    {
        public const string IsAccountPopUpEnabled = "IsAccountPopUpEnabled";
        public const string IsNativeAppTabsEnabled = "NativeAppTabsEnabled";
        public const string IsNativeSupportTabEnabled = "NativeSupportTabEnabled";
        public const string IsHybridForYouTabEnabled = "HybridForYouTabEnabled";
        public const string EnableCertificatePromptRegistryKey = "EnableCertificatePrompt";
        public const string SecuredBeaconEndpointFeatureFlag = "SecuredBeaconEndpointFeatureFlag";
        public const string WinRTFocusedEnrollmentFeatureFlag = "WinRTFocusedEnrollmentFeatureFlag";

        /// <summary>
        /// Unlike the const keys, this is shared mutable state: it starts false, and any writer
        /// changes it for every reader.
        /// </summary>
        public static bool FavoriteEnabled { get; set; }
    }
}
