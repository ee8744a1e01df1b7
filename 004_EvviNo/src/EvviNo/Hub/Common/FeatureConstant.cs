/*
 * Holds the string keys under which feature flags are looked up. Every member is a const string,
 * so its value is copied into each calling assembly at build time, and a changed value takes
 * effect only after those callers are rebuilt. The constant name and its value do not always
 * match, so a search for a key in stored settings should use the value, not the name.
 */
namespace EvviNo.Hub.Common
{
    /// <summary>
    /// Constants for Feature Flags.
    /// </summary>
    public static class FeatureConstant
    {
        public const string SfdDeploymentStatus = "SfdDeploymentStatus";

        public const string MockUi = "MockUi";

        public const string HeadlessUi = "HeadlessUi";

        /// <summary>
        /// The value drops the FeatureKey suffix of the name, and BiosAttestationDiagnosticModeKey
        /// on the next constant is a separate key of its own.
        /// </summary>
        public const string BiosAttestationDiagnosticFeatureKey = "BiosAttestationDiagnostic";

        public const string BiosAttestationDiagnosticModeKey = "BiosAttestationDiagnosticMode";

        /// <summary>
        /// The value is all upper case, unlike the mixed-case name; the same holds for Dsm a few
        /// lines below.
        /// </summary>
        public const string Workflow = "WORKFLOW";

        public const string RegisteredMode = "RegisteredMode";

        public const string Dsm = "DSM";

        /// <summary>
        /// The value adds a FeatureFlag suffix that the constant name lacks.
        /// </summary>
        public const string ExtendedDeviceInventory = "ExtendedDeviceInventoryFeatureFlag";

        public const string HubTestClientLocation = "HubTestClientLocation";

        public const string HubNamedPipes = "HubNamedPipes";

        public const string BitlockerEnhancementMode = "BitlockerEnhancementMode";

        public const string SfdAppStatusAlertFeatureFlag = "SfdAppStatusAlertFeatureFlag";

        public const string DeviceGatewayEvents = "DeviceGatewayEvents";

        /// <summary>
        /// The value has no Is prefix, so the stored key is EnhancedRebootToast.
        /// </summary>
        public const string IsEnhancedRebootToast = "EnhancedRebootToast";

        public const string BitlockerPinComplexityEnabled = "BitlockerPinComplexityEnabled";

        /// <summary>
        /// Several keys, this one included, carry a Feature. prefix in their value that the
        /// constant name does not show.
        /// </summary>
        public const string IsSfx = "Feature.Sfx";

        /// <summary>
        /// The value ends in upper-case DSM, although the name uses Dsm.
        /// </summary>
        public const string ScriptAndSensorSupportForWorkflowsViaDsm = "ScriptAndSensorSupportForWorkflowsViaDSM";

        public const string WindowsCustomOnboardingFeatureFlag = "WindowsCustomOnboardingFeatureFlag";

        public const string OsUpdateApprovalAtScaleFeatureFlag = "OsUpdateApprovalAtScaleFeatureFlag";

        public const string TargetedSystemUpdateFeatureFlag = "TargetedSystemUpdateFeatureFlag";

        /// <summary>
        /// This constant and the next are separate override keys, one for script resources and one
        /// for sensor resources.
        /// </summary>
        public const string WorkflowScriptResourceViaDsmOverrideFlag = "WorkflowScriptResourceViaDsmOverrideFlag";

        public const string WorkflowSensorResourceViaDsmOverrideFlag = "WorkflowSensorResourceViaDsmOverrideFlag";

        public const string MultiUserPhase1EnrollmentSupportFeatureFlag = "MultiUserPhase1EnrollmentSupportFeatureFlag";

        public const string AppDeliveryAtScale = "AppDeliveryAtScale";

        public const string ProfileDeliveryAtScale = "ProfileDeliveryAtScale";

        public const string CipherWindowsUpdateSampleFeatureFlag = "CipherWindowsUpdateSampleFeatureFlag";

        public const string DeemInstallFeatureFlag = "DeemInstallFeatureFlag";

        public const string DeploymentQueryExecDeferralFlag = "DeploymentQueryExecDeferralFlag";

        public const string DeploymentStatusTrackingFlag = "DeploymentStatusTrackingFlag";

        /// <summary>
        /// The value uses the Feature. prefix, as MockHubAgent below also does.
        /// </summary>
        public const string MockDeviceManagement = "Feature.MockDeviceManagement";

        public const string MockHubAgent = "Feature.MockHubAgent";

        public const string NativeAppTabsEnabled = "NativeAppTabsEnabled";

        public const string NativeSupportTabEnabled = "NativeSupportTabEnabled";

        public const string SfdRefreshContentManifest = "SfdRefreshContentManifest";

        public const string HybridWorkflowsFeatureFlag = "HybridWorkflowsFeatureFlag";

        /// <summary>
        /// The value ends in lower-case flag, unlike the FeatureFlag casing of the name, so a
        /// case-sensitive comparison matches only this exact spelling.
        /// </summary>
        public const string TunnelHmacFeatureFlag = "TunnelHmacFeatureflag";

        public const string WindowsDeviceReassignmentFeatureFlag = "WindowsDeviceReassignmentFeatureFlag";

        public const string ServerManagement = "ServerManagement";

        /// <summary>
        /// This key and the next differ only by Hub in the middle and are looked up separately.
        /// </summary>
        public const string WindowsHubUnifiedApplicationSamplingFeatureFlag = "WindowsHubUnifiedApplicationSamplingFeatureFlag";

        public const string WindowsUnifiedApplicationSamplingFeatureFlag = "WindowsUnifiedApplicationSamplingFeatureFlag";

        public const string WindowsUpdatesEmergencyPatchFeatureFlag = "WindowsUpdatesEmergencyPatchFeatureFlag";

        public const string ResourceRetention = "ResourceRetention";

        public const string OfflineDomainJoinEnhancementFlag = "OfflineDomainJoinEnhancementFlag";

        public const string WorkflowAppHCFIntegrationFeatureFlag = "WorkflowAppHCFIntegrationFeatureFlag";

        /// <summary>
        /// The value is prefixed with Windows, which the constant name leaves out.
        /// </summary>
        public const string HubCacheEventsForAppInstallFeatureFlag = "WindowsHubCacheEventsForAppInstallFeatureFlag";

        /// <summary>
        /// The name ends in Flag, but the value is Feature.ExtendedAppStatus.
        /// </summary>
        public const string SfdExtendedAppStatusFlag = "Feature.ExtendedAppStatus";

        public const string SfdDeliveryViaHubFeatureFlag = "SfdDeliveryViaHubFeatureFlag";

        public const string BaselineDeliveryViaDsmFeatureFlag = "BaselineDeliveryViaDsmFeatureFlag";

        /// <summary>
        /// This and the neighbouring Baseline keys are independent flags, each read under its own
        /// value.
        /// </summary>
        public const string BaselineNoUserSessionFeatureFlag = "BaselineNoUserSessionFeatureFlag";

        public const string BaselineProfileCoexistenceFeatureFlag = "BaselineProfileCoexistenceFeatureFlag";

        public const string UpdateRefreshTokenFeatureFlag = "UpdateRefreshTokenFeatureFlag";

        /// <summary>
        /// This key is distinct from SfdDeliveryViaHubFeatureFlag above and differs from it by the
        /// Windows prefix.
        /// </summary>
        public const string WindowsSfdDeliveryViaHubFeatureFlag = "WindowsSfdDeliveryViaHubFeatureFlag";

        public const string MultiPartLog = "MultiPartLog";

        /// <summary>
        /// The value is WindowsOnboardingEntitlementsInWorkflowsFeatureFlag, longer than the
        /// constant name.
        /// </summary>
        public const string OnboardingWorkflowsFeatureFlag = "WindowsOnboardingEntitlementsInWorkflowsFeatureFlag";

        public const string DeferEnrollmentFeatureFlag = "DeferEnrollmentFeatureFlag";

        public const string SendSelectiveStepSampleForWorkflowsInSmallerIntervalsFeatureFlag = "SendSelectiveStepSampleForWorkflowsInSmallerIntervalsFeatureFlag";

        public const string DeviceEventPublishingFeatureFlag = "DeviceEventPublishingFeatureFlag";

        public const string AppLastDeploymentLogUpload = "AppLastDeploymentLogUpload";

        public const string WindowsBaselineDSMFeatureFlag = "WindowsBaselineDSMFeatureFlag";

        public const string WindowsServicesManagementFeatureFlag = "WindowsServicesManagementFeatureFlag";

        public const string SecuredBeaconEndpointFeatureFlag = "SecuredBeaconEndpointFeatureFlag";

        public const string StepUpEnrollmentSupported = "StepUpEnrollmentSupported"; 
        
        public const string HubManagedModeSupported = "HubManagedModeSupported";

        public const string DEMPrivilegeElevationFeatureFlag = "DEMPrivilegeElevationFeatureFlag";
        /// <summary>
        /// The value uses the Feature. prefix, while the neighbouring DisableBits and
        /// RelayServerSupported are bare names.
        /// </summary>
        public const string CMEncryptionFeatureKey = "Feature.CMEncryption";
        public const string DisableBits = "DisableBits";
        public const string RelayServerSupported = "RelayServerSupported";

        public const string DynamicDeemConfigSupported = "DynamicDeemConfigSupported";

        /// <summary>
        /// RootOfTrustHub and RootOfTrustFeatureFlag further down are two different keys.
        /// </summary>
        public const string RootOfTrustHub = "RootOfTrustHub";
        public const string CertificateSamplingViaHubFeatureFlag = "CertificateSamplingViaHubFeatureFlag";
        public const string CertificateProfileDeliveryViaHubFeatureFlag = "CertificateProfileDeliveryViaHubFeatureFlag";

        public const string RootOfTrustFeatureFlag = "RootOfTrustFeatureFlag";
        public const string WinRTFocusedEnrollmentFeatureFlag = "WinRTFocusedEnrollmentFeatureFlag";
        /// <summary>
        /// ProductProvisioningViaDsm has no FeatureFlag suffix, unlike many other keys in this
        /// class.
        /// </summary>
        public const string ProductProvisioningViaDsm = "ProductProvisioningViaDsm";

    }
}
