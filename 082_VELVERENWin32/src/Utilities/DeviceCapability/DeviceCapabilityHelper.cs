using VELVEREN.Win32.Utilities.AdvancedRemoteManagement;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Business;
using System;
using System.Collections;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities.DeviceCapability
{
    /// <summary>
    /// Device capability helper class for Win agent
    /// </summary>
    public class DeviceCapabilityHelper : IDeviceCapabilityHelper
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IThirdPartyRemoteManagementHelper thirdPartyRemoteManagementHelper;
        private readonly IFeatureHelper featureHelper;
        private readonly IDeviceReassignmentUtility deviceReassignmentUtility;
        private readonly ILogger<DeviceCapabilityHelper> logger;
        private readonly GenericHelper.IHelper helper;

        /// <summary>
        /// Construction of DeviceCapabilityHelper with necessary dependencies to
        /// load device capability bits
        /// </summary>
        /// <param name="agentSettingBusiness"></param>
        /// <param name="thirdPartyRemoteManagementHelper"></param>
        /// <param name="featureHelper"></param>
        /// <param name="deviceReassignmentUtility"></param>
        /// <param name="helper"></param>
        /// <param name="logger"></param>
        public DeviceCapabilityHelper(IAgentSettingBusiness agentSettingBusiness,
                                    IThirdPartyRemoteManagementHelper thirdPartyRemoteManagementHelper,
                                    IFeatureHelper featureHelper,
                                    IDeviceReassignmentUtility deviceReassignmentUtility,
                                    GenericHelper.IHelper helper,
                                    ILogger<DeviceCapabilityHelper> logger)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.thirdPartyRemoteManagementHelper = thirdPartyRemoteManagementHelper;
            this.featureHelper = featureHelper;
            this.deviceReassignmentUtility = deviceReassignmentUtility;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Returns device capabilities
        /// </summary>
        /// <returns>(byte []) Device Capabilities</returns>
        public async Task<byte[]> GetCapabilitiesAsync()
        {
            byte[] capabilities = new byte[64];
            var deviceCapabilityBytes = await GetDeviceCapabilityBytesAsync().ConfigureAwait(false);
            deviceCapabilityBytes.CopyTo(capabilities, 0);
            return capabilities;
        }

        /// <summary>
        /// Returns array of device capabilities
        /// Add new capability that is supported by Win agent 
        /// 1 byte - 1 to 8 - core feature bits
        /// 
        /// 2 byte - 9 to 16 OS datacollection scope
        /// 
        /// 3 byte - 17 - 24 Reserved for future use for new OS datacollection scope
        /// 
        /// 4 byte 25 - 32 - Reserved for future use for all flags
        /// 
        /// 5 byte 33 - 40 - Reserved for capability added after 25.9
        /// 
        /// 6 byte 41 - 48 - Reserved for capability added after 25.9
        /// 
        /// 7 byte 49 - 56	Reserved for capability added after 25.9
        /// 
        /// 8 byte - 57 - 64 - Reserved for capability added after 25.9
        /// </summary>
        /// <returns></returns>
        public async Task<byte[]> GetDeviceCapabilityBytesAsync()
        {
            byte[] capabilityBytes = new byte[8];
            BitArray bitArray = new BitArray(8);

            var isThirdPartyRemoteManagementSettingsAvailable =
                await IsThirdPartyRemoteManagementSettingsAvailableAsync().ConfigureAwait(false)
                    ? await IsThirdPartyRemoteManagementInstalledAsync().ConfigureAwait(false)
                    : false;

            var isDsmEnabled = IsDsmEnabled();
            var isOsUpdateApprovalAtScaleEnabled = IsOsUpdateApprovalAtScaleEnabled();
            var isAppDeliveryAtScaleEnabled = IsAppDeliveryAtScaleEnabled();

            if (isThirdPartyRemoteManagementSettingsAvailable)
            {
                /// <summary>
                /// Mark first bit set when remote management is available on the device
                /// </summary>
                capabilityBytes[3] = 255; // set 33n bit
                bitArray.Set(1, true);
                logger.LogInformation("Advanced Remote Management is available on the device. Setting 33rd bit to enable remote management.");
            }

            if (isDsmEnabled)
            {
                // set 37th bit to support DSM
                bitArray.Set(5, true);
                logger.LogDebug("DSM is supported. Setting 37th bit to enable DSM.");

                if (isOsUpdateApprovalAtScaleEnabled)
                {
                    // set 38th bit to support scheduling of OS updates
                    bitArray.Set(6, true);
                    logger.LogDebug("OsUpdate at scale. Setting 38th bit to enable OsUpdate at scale.");
                }

                if (isAppDeliveryAtScaleEnabled)
                {
                    // set 39th bit to support App delivery at scale
                    bitArray.Set(7, true);
                    logger.LogDebug("AppDeliveryAtScale is supported. Setting 39th bit to enable AppDeliveryAtScale.");
                }
            }

            bitArray.CopyTo(capabilityBytes, 4);
            bitArray = new BitArray(8);

            if (isDsmEnabled)
            {
                if (IsProfileDeliveryAtScaleEnabled())
                {
                    // set 40th bit to support Profile delivery at scale
                    bitArray.Set(0, true);
                    logger.LogDebug("ProfileDeliveryAtScale is supported. Setting 40th bit to enable ProfileDeliveryAtScale.");

                    if (isAppDeliveryAtScaleEnabled && await deviceReassignmentUtility.MultiUserCapableAsync().ConfigureAwait(false))
                    {
                        // set bit to 43 to mark the capabality of the device to support multi user assignment
                        bitArray.Set(3, true);
                        logger.LogDebug("WindowsDeviceReassignmentFeatureFlag is supported. Setting 43rd bit to mark the capability of the device to support multi user assignment.");

                        if (await deviceReassignmentUtility.MultiUserEnabledAsync().ConfigureAwait(false))
                        {
                            // set bit to 44 to mark that device is already operating in multi user mode
                            bitArray.Set(4, true);
                            logger.LogDebug("Windows Device ReassignmentFeatureFlag is enabled. Setting 44th bit to mark that device is already operating in multi user mode.");
                        }
                    }
                }

                if (IsOfflineDomainJoinEnhancementEnabled())
                {
                    // set 47 bit to mark that offlineDomainJoinEnhancementFlag is supported
                    bitArray.Set(7, true);
                    logger.LogDebug("OfflineDomainJoinEnhancement is supported. Setting 47th bit to enable OfflineDomainJoinEnhancement.");
                }
            }

            if (IsResourceRetentionEnabled())
            {
                // set bit to 45 to mark that feature is supported
                bitArray.Set(5, true);
                logger.LogDebug("ResourceRetention is supported. Setting 45th bit to enable ResourceRetention.");
            }

            if (IsUnifiedAppSamplingEnabled())
            {
                // set bit to 46 to mark that feature is supported
                bitArray.Set(6, true);
                logger.LogDebug("UnifiedAppSampling is supported. Setting 46th bit to enable UnifiedAppSampling.");
            }

            bitArray.CopyTo(capabilityBytes, 5);
            bitArray = new BitArray(8);

            if (IsSfdDeliveryViaHubEnabled())
            {
                // set bit to 48 to mark that feature is supported
                bitArray.Set(0, true);
                logger.LogDebug("SFD delivery via HUB is supported. Setting 48th bit to enable SfdDeliberyViaDsm.");
            }

            if (isDsmEnabled && IsBaselineDeliveryViaDsmEnabled())
            {
                // set bit to 49 to mark that feature is supported
                bitArray.Set(1, true);
                logger.LogDebug("Baseline delivery via DSM is supported. Setting 49th bit to enable BaselineDeliveryViaDsm.");
            }

            if (IsAppLastDeploymentLogUploadEnabled())
            {
                // set bit to 50 to mark that feature is supported
                bitArray.Set(2, true);
                logger.LogDebug("App last deployment log upload is supported. Setting 50th bit to enable AppLastDeploymentLogUpload.");
            }

            if (IsStepUpEnrollmentSupported())
            {
                // set bit to 51 to mark that feature is supported
                bitArray.Set(3, true);
                logger.LogDebug("Step up enrollment is supported. Setting 51st bit to enable StepUpEnrollmentSupported.");
            }

            if (IsHubManagedModeSupported())
            {
                // set bit to 52 to mark that feature is supported
                bitArray.Set(4, true);
                logger.LogDebug("Hub Managed Mode is supported. Setting 52nd bit to enable HubManagedModeSupported.");
            }

            if (isDsmEnabled && IsTargetedSystemUpdateEnabled())
            {
                // set bit to 53 to mark that feature is supported
                bitArray.Set(5, true);
                logger.LogDebug("Targeted System Update is supported. Setting 53rd bit to enable TargetedSystemUpdate.");
            }

            if (IsDynamicDeemConfigSupported())
            {
                // set bit to 54 to mark that feature is supported
                bitArray.Set(6, true);
                logger.LogDebug("DEEM dynamic config is supported. Setting 54th bit to enable DeemDynamicConfig.");
            }

            if (IsApplicationDownloadFromRelayServerSupported())
            {
                // set bit to 55 to mark that feature is supported
                bitArray.Set(7, true);
                logger.LogDebug("Application download from RelayServer is supported. Setting 55th bit to enable ApplicationDownloadFromRelayServer.");
            }

            bitArray.CopyTo(capabilityBytes, 6);
            bitArray = new BitArray(8);

            if (IsRootOfTrustHubEnabled())
            {
                // set bit to 56 to mark that feature is supported
                bitArray.Set(0, true);
                logger.LogDebug("Root of Trust Hub is supported. Setting 56th bit to enable RootOfTrustHub.");
            }

            if (isDsmEnabled)
            {
                // set bit to 57 to mark that feature is supported
                bitArray.Set(1, true);
                logger.LogDebug("UEM Compliance Policy is supported. Setting 57th bit to enable CompliancePolicy.");
            }

            if (IsCertificateSamplingViaHubSupported())
            {
                // set bit to 58 to mark that feature is supported
                bitArray.Set(2, true);
                logger.LogDebug("Certificate Sampling via Hub is supported. Setting 58th bit to enable CertificateSamplingViaHub.");
            }

            if (IsCertificateProfileDeliveryViaHubSupported())
            {
                // set bit to 59 to mark that feature is supported
                bitArray.Set(3, true);
                logger.LogDebug("Certificate Profile Delivery via Hub is supported. Setting 59th bit to enable CertificateProfileDeliveryViaHub.");
            }

            if (isDsmEnabled && IsProductProvisioningViaDsmEnabled())
            {
                // set bit to 60 to mark that feature is supported
                bitArray.Set(4, true);
                logger.LogDebug("Product Provisioning via DSM is supported. Setting 60th bit to enable ProductProvisioningViaDsm.");
            }

            bitArray.CopyTo(capabilityBytes, 7);

            return capabilityBytes;
        }

        /// <summary>
        /// Checks if AWClient is installed for Remote Management
        /// </summary>
        /// <returns>(boolean) returns if AWClient is installed</returns>
        private async Task<bool> IsThirdPartyRemoteManagementInstalledAsync()
        {
            const string checkPackageMarker = "IsThirdPartyRemoteManagementInstalledAsync";
            try
            {
                return await thirdPartyRemoteManagementHelper.IsThirdPartyRemoteManagementInstalledAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, checkPackageMarker);
                return false;
            }
        }

        /// <summary>
        /// Checks if Setting Client supported for Remote Management
        /// </summary>
        /// <returns>(boolean) returns if AWClient is supported</returns>
        private async Task<bool> IsThirdPartyRemoteManagementSettingsAvailableAsync()
        {
            try
            {
                //Check if the Value for ThirdPartyRemoteManagementEnvironmentName set in db is anything other than NULL, if Yes then return TRUE
                var getAgentSetting = await agentSettingBusiness.GetSettingsAsync("ThirdPartyRemoteManagementEnvironmentName")
                                                                .ConfigureAwait(false);
                if (getAgentSetting != null && (!String.IsNullOrWhiteSpace(getAgentSetting.Value)))
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                logger.LogError("Failed to check Advanced remote management settings {exception}", exception);
            }

            return false;
        }

        /// <summary>
        /// Checks if Desired State Management is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is set. Default false</returns>
        private bool IsDsmEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("DSM", defaultValue);
        }

        /// <summary>
        /// Checks if OSUpdateApprovalAtScale is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is set. Default false</returns>
        private bool IsOsUpdateApprovalAtScaleEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("OsUpdateApprovalAtScaleFeatureFlag", defaultValue);
        }

        /// <summary>
        /// Checks if AppDeliveryAtScale is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is set. Default false</returns>
        private bool IsAppDeliveryAtScaleEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("AppDeliveryAtScale", defaultValue);
        }

        /// <summary>
        /// Checks if ProfileDeliveryAtScale is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is set. Default false</returns>
        private bool IsProfileDeliveryAtScaleEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("ProfileDeliveryAtScale", defaultValue);
        }

        /// <summary>
        /// Checks if ResourceRetention is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is set. Default false</returns>
        private bool IsResourceRetentionEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("ResourceRetention", defaultValue);
        }

        /// <summary>
        /// Checks if UnifiedAppSampling is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is set. Default false</returns>
        private bool IsUnifiedAppSamplingEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("WindowsHubUnifiedApplicationSamplingFeatureFlag", defaultValue);
        }

        /// <summary>
        /// Checks if OfflineDomainJoinEnhancement is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is enabled. Default false</returns>
        private bool IsOfflineDomainJoinEnhancementEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("OfflineDomainJoinEnhancementFlag", defaultValue);
        }

        /// <summary>
        /// Checks if SfdDeliveryViaHub is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is set. Default true as it is supported by default</returns>
        private bool IsSfdDeliveryViaHubEnabled()
        {
            const bool defaultValue = true;
            return featureHelper.GetFeatureKeyValue("SfdDeliveryViaHubFeatureFlag", defaultValue);
        }

        /// <summary>
        /// Checks if BaselineDeliveryViaDsm is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is enabled. Default false</returns>
        private bool IsBaselineDeliveryViaDsmEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("BaselineDeliveryViaDsmFeatureFlag", defaultValue);
        }

        /// <summary>
        /// Checks if Step up enrollment is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is enabled. Default false</returns>
        private bool IsStepUpEnrollmentSupported()
        {
            if (helper.IsWindowsServer())
            {
                logger.LogDebug("Step up enrollment is not supported on Windows Server.");
                return false;
            }

            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("StepUpEnrollmentSupported", defaultValue);
        }

        /// <summary>
        /// Checks if App last deployment log upload is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is enabled. Default false</returns>
        private bool IsAppLastDeploymentLogUploadEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("AppLastDeploymentLogUpload", defaultValue);
        }

        /// <summary>
        /// Checks if HubManagedMode is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is set. Default false</returns>
        private bool IsHubManagedModeSupported()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("HubManagedModeSupported", defaultValue);
        }

        /// <summary>
        /// Checks if TargetedSystemUpdate is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is set. Default false</returns>
        private bool IsTargetedSystemUpdateEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("TargetedSystemUpdateFeatureFlag", defaultValue);
        }

        /// <summary>
        /// Checks if Dynamic DEEM Config is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is enabled. Default false</returns>
        private bool IsDynamicDeemConfigSupported()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("DynamicDeemConfigSupported", defaultValue);
        }

        /// <summary>
        /// Checks if Root of Trust Hub is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is enabled. Default false</returns>
        private bool IsRootOfTrustHubEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("RootOfTrustHub", defaultValue);
        }

        /// <summary>
        /// Checks if Application download from RelayServer is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is enabled. Default false</returns>
        private bool IsApplicationDownloadFromRelayServerSupported()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("RelayServerSupported", defaultValue);
        }

        /// <summary>
        /// Checks if Certificate sampling via Hub is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is enabled. Default false</returns>
        private bool IsCertificateSamplingViaHubSupported()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("CertificateSamplingViaHubFeatureFlag", defaultValue);
        }

        /// <summary>
        /// Checks if Certificate Profile Delivery via Hub is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is enabled. Default false</returns>
        private bool IsCertificateProfileDeliveryViaHubSupported()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("CertificateProfileDeliveryViaHubFeatureFlag", defaultValue);
        }

        /// <summary>
        /// Checks if ProductProvisioningViaDsm is supported
        /// </summary>
        /// <returns>(boolean) returns true if FF is set. Default false</returns>
        private bool IsProductProvisioningViaDsmEnabled()
        {
            const bool defaultValue = false;
            return featureHelper.GetFeatureKeyValue("ProductProvisioningViaDsm", defaultValue);
        }
    }
}
