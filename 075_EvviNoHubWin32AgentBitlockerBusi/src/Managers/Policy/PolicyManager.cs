/*
 * Writes and removes BitLocker group-policy values in the registry through an injected registry
 * helper, mostly under one policy key. The profile and To Go setup methods copy settings from
 * EncryptionDetails into fixed value names, and the TPM and passphrase methods first delete values
 * the other path may have left. Those two methods then either pin the TPM options, when
 * ShouldEnforceProtectorsInRegistry is set, or write a permissive set. The cleanup methods delete
 * the same value names. Several methods write the same names, such as EnableBDEWithNoTPM and
 * UseAdvancedStartup, so the order in which a caller invokes them decides what stays in the
 * registry.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Policy
{
    /// <summary>
    /// Keeps no state of its own beyond the injected helpers, so every call reads and writes the
    /// registry directly and repeated calls simply overwrite the same values.
    /// </summary>
    public class PolicyManager : IPolicyManager
    {
        /// <summary>
        /// Policy key for the operating-system, fixed-drive, removable-drive and TPM values; the
        /// path carries no hive prefix, so the hive is whatever the registry helper applies.
        /// </summary>
        private const string FveHub = "SOFTWARE\\Policies\\Microsoft\\Fve";

        /// <summary>
        /// Separate key, differing in root path and case, used only for RDVDenyWriteAccess when it
        /// is written or deleted.
        /// </summary>
        private const string RdvAccess = "SYSTEM\\CurrentControlSet\\Policies\\Microsoft\\FVE";

        /// <summary>
        /// Image File Execution Options entry for fveprompt.exe; only its Debugger value is
        /// touched, by the To Go setup and removal methods.
        /// </summary>
        private const string FvePrompt = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Image File Execution Options\\fveprompt.exe";

        /// <summary>
        /// Same kind of entry for fvenotify.exe, written and deleted alongside the fveprompt.exe
        /// entry.
        /// </summary>
        private const string FveNotify = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Image File Execution Options\\fvenotify.exe";

        private readonly ILogger<PolicyManager> logger;

        /// <summary>
        /// Stores the dependencies without null checks, so a null helper fails only when a method
        /// first uses it; most methods then catch and log that failure.
        /// </summary>
        public PolicyManager(IGenericRegistryHelper genericRegistryHelper , IFeatureHelper featureHelper, ILogger<PolicyManager> logger)
        {
            this.GenericRegistryHelper = genericRegistryHelper;
            this.FeatureHelper = featureHelper;
            this.logger = logger;
        }

        private IGenericRegistryHelper GenericRegistryHelper { get; }

        private IFeatureHelper FeatureHelper { get; }

        /// <summary>
        /// Writes the drive-encryption profile; a failure at any write stops the remaining writes,
        /// and the catch only logs it.
        /// </summary>
        public void SetUpBitlockerProfileGpoSettings( EncryptionDetails encryptionDetails )
        {
            try
            {
                this.logger.LogDebug("Setting up Bitlocker Profile Gpo Settings.");

                // The flag picks one value for both the fixed-drive and OS-drive types: true
                // writes 2 to both and false writes 1 to both, so the two types never differ.
                if (encryptionDetails.UsedSpaceEncryption)
                {
                    this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "FDVEncryptionType", 2 );
                    this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "OSEncryptionType", 2 );
                }
                else
                {
                    this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "FDVEncryptionType", 1 );
                    this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "OSEncryptionType", 1 );
                }

                // Written unconditionally here; SetUpRegistryKeysForTpmProtectionAsync deletes it
                // and then sets it to 0 or 1, so a later TPM call overrides this write.
                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "EnableBDEWithNoTPM", 1);
                this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "UseAdvancedStartup", 1 );

                // A null or empty URL deletes all three recovery-message values, so a URL set on
                // an earlier run does not survive; a non-empty URL writes source 3, an empty
                // message and the URL.
                if (!string.IsNullOrEmpty(encryptionDetails.RecoveryKeyUrl))
                {
                    this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RecoveryKeyMessageSource", 0x00000003 );
                    this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RecoveryKeyMessage", string.Empty );
                    this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RecoveryKeyURL", encryptionDetails.RecoveryKeyUrl );
                }
                else
                {
                    this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RecoveryKeyMessageSource" );
                    this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RecoveryKeyMessage" );
                    this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RecoveryKeyURL" );
                }

                // The length is written as given, with no range check, and comes last, so it is
                // skipped if any earlier write throws.
                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "MinimumPIN", encryptionDetails.MinimumPinLength );
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller cannot tell whether the
                // profile was fully applied.
                this.logger.LogError(ex, $"Exception");
            }
        }

        /// <summary>
        /// Every removable-drive value is a constant except the passphrase length and the
        /// encryption type; RemoveBitlockerToGoPolicySettings deletes the same names.
        /// </summary>
        public void SetUpBitlockerToGoProfileGpoSettings( EncryptionDetails encryptionDetails )
        {
            try
            {
                this.logger.LogDebug("Setting up Bitlocker To Go Profile Gpo Settings.");

                this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVAllowBDE", 1 );
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVConfigureBDE", 1 );
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVEnforcePassphrase", 1 );
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVPassphrase", 1 );
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVPassphraseComplexity", 0 );
		        // The minimum passphrase length is passed through unchecked from
		        // EncryptionDetails.
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVPassphraseLength", encryptionDetails.BitLockerToGoMinPasswordLength);
		        // Same mapping as the OS and fixed-drive types: used-space encryption true gives
		        // 2, false gives 1.
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVEncryptionType", (encryptionDetails.BitLockerToGoUsedSpaceEncryption) ? 2 : 1 );
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVAllowUserCert", 0 );
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVRecovery", 1 );
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVRecoveryKey", 2 );
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "RDVRecoveryPassword", 2 );
		        // This one value goes under the separate RdvAccess key rather than the main policy
		        // key.
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( RdvAccess, "RDVDenyWriteAccess", 1 );
		        // A Debugger value under Image File Execution Options makes Windows start that
		        // command line in place of the named executable, with the executable's path
		        // appended.
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FvePrompt, "Debugger", "TASKKILL / IM fveprompt.exe");
		        this.GenericRegistryHelper.AddOrUpdateToRegistry( FveNotify, "Debugger", "TASKKILL / IM fvenotify.exe");
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error while adding bitlocker to go settings.");
            }
        }

        /// <summary>
        /// Async only because of the feature-flag lookup; every registry call inside it is
        /// synchronous.
        /// </summary>
        public async Task SetUpRegistryKeysForTpmProtectionAsync(EncryptionDetails encryptionDetails, ProtectorType protectorType)
        {
            try
            {
                this.logger.LogDebug("Setting up Registry Keys for TPM Protection.");

                // These deletions remove what SetUpRegistryKeysForPassphraseProtection writes;
                // EnableBDEWithNoTPM is removed here and then rewritten as 0 in the enforced
                // branch or 1 in the other branch.
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "EnableBDEWithNoTPM");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVPassphrase");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVEnforcePassphrase");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVPassphraseComplexity");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVPassphraseLength");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "OSPassphrase");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "OSPassphraseComplexity");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "OSPassphraseASCIIOnly");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "OSPassphraseLength");

                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub , "OSEnablePrebootInputProtectorsOnSlates" , 0x00000001);

                // The && short-circuits, so the feature flag is queried only when
                // IsEnhancedPinAllowedAtStartup is true.
                var enhancedPinMode = encryptionDetails.IsEnhancedPinAllowedAtStartup && await this.FeatureHelper.IsFeatureEnabledAsync("BitlockerEnhancementMode").ConfigureAwait(false);
                // UseEnhancedPin is only ever added here, never cleared, so a 1 left by an earlier
                // run stays when enhanced PIN is off; RemoveGpoRegistrySettings for
                // TpmAndStartupPin or CleanUpAllRegistrySettings removes it.
                if (enhancedPinMode)
                {
                    this.logger.LogDebug("Setting up Registry Keys for TPM Enchanced Pin.");
                    this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseEnhancedPin", 0x00000001);
                }

                // Enforced mode pins the TPM options to match protectorType; otherwise every TPM
                // option gets the permissive value 2.
                if (encryptionDetails.ShouldEnforceProtectorsInRegistry)
                {
                    this.EnableTpmGpoRegistryKeysAsConfigured(encryptionDetails, protectorType);
                }
                else
                {
                    this.SetupAdditionalEncryptionPolicySettings();
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"Exception");
            }
        }

        /// <summary>
        /// The mirror of the TPM path: it allows encryption without a TPM and writes OS passphrase
        /// settings, while removing fixed-drive passphrase values.
        /// </summary>
        public void SetUpRegistryKeysForPassphraseProtection(EncryptionDetails encryptionDetails)
        {
            try
            {
                this.logger.LogDebug("Setting up Registry Keys for Passphrase Protection.");

                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "EnableBDEWithNoTPM", 1);
                // Fixed-drive passphrase values are deleted, not written, so only the OS drive
                // receives passphrase policy here.
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVPassphrase");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVEnforcePassphrase");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVPassphraseComplexity");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVPassphraseLength");

                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "OSPassphrase", 0x00000001);
                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "OSPassphraseComplexity", 0x00000000);
                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "OSPassphraseASCIIOnly", 0x00000000);
                // MinimumPasswordLength is written as given, with no range check.
                this.GenericRegistryHelper.AddOrUpdateToRegistry( FveHub, "OSPassphraseLength", encryptionDetails.MinimumPasswordLength);
                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "OSEnablePrebootInputProtectorsOnSlates", 0x00000001);

                // Enforced mode writes 0 to all TPM options, including UseEnhancedPin, so a PIN
                // setting left by the TPM path is switched off rather than left behind.
                if (encryptionDetails.ShouldEnforceProtectorsInRegistry)
                {
                    this.DisableAllTpmGpoRegistriesForEncryption();
                }
                else
                {
                    this.SetupAdditionalEncryptionPolicySettings();
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Exception");
            }
        }

        /// <summary>
        /// Unlike the other public methods this one has no try/catch, so a helper exception reaches
        /// the caller; only Tpm and TpmAndStartupPin have cases, and any other value deletes
        /// nothing.
        /// </summary>
        public void RemoveGpoRegistrySettings(ProtectorType protectorType)
        {
            this.logger.LogDebug("Removing Gpo Registry Settings for ProtectorType = {ProtectorType}.",protectorType);

            switch (protectorType)
            {
                case ProtectorType.Tpm:
                    this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseTPM");
                    this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseTPMKey");
                    break;
                case ProtectorType.TpmAndStartupPin:
                    this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseTPMKeyPin");
                    this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseTPMPIN");
                    this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseEnhancedPin");
                    break;
            }
        }

        /// <summary>
        /// Deletes every main-key value written by the profile, TPM and passphrase methods, but no
        /// removable-drive value; those are removed by RemoveBitlockerToGoPolicySettings.
        /// </summary>
        public void CleanUpAllRegistrySettings()
        {
            try
            {
                this.logger.LogDebug("Cleaning up all Registry Keys for bitlocker");
                
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVEncryptionType");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "OSEncryptionType");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "MinimumPIN");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "RecoveryKeyMessageSource");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "RecoveryKeyMessage");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "RecoveryKeyURL");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseEnhancedPin");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "OSPassphrase");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "OSPassphraseComplexity");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "OSPassphraseASCIIOnly");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "OSPassphraseLength");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "EnableBDEWithNoTPM");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVPassphrase");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVEnforcePassphrase");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVPassphraseComplexity");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "FDVPassphraseLength");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseAdvancedStartup");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseTPM");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseTPMKey");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseTPMKeyPin");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "UseTPMPIN");
                this.GenericRegistryHelper.DeleteFromRegistry(FveHub, "OSEnablePrebootInputProtectorsOnSlates");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"Exception");
            }
        }

        /// <summary>
        /// Deletes exactly the names written by SetUpBitlockerToGoProfileGpoSettings, including the
        /// RdvAccess value and both Debugger values, in the same order.
        /// </summary>
        public void RemoveBitlockerToGoPolicySettings()
        {
            try
            {
                this.logger.LogDebug("Cleaning up all Registry Keys for bitlocker to go");

                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVAllowBDE" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVConfigureBDE" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVEnforcePassphrase" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVPassphrase" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVPassphraseComplexity" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVPassphraseLength" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVEncryptionType" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVAllowUserCert" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVRecovery" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVRecoveryKey" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveHub, "RDVRecoveryPassword" );
                // Uses the RdvAccess key because that is where the value was written; deleting it
                // from the main key would leave it in place.
                this.GenericRegistryHelper.DeleteFromRegistry( RdvAccess, "RDVDenyWriteAccess" );
                this.GenericRegistryHelper.DeleteFromRegistry( FvePrompt, "Debugger" );
                this.GenericRegistryHelper.DeleteFromRegistry( FveNotify, "Debugger" );
            }

            catch (Exception ex)
            {
                this.logger.LogError(ex, $"Exception");
            }
        }

        /// <summary>
        /// Internal with no try/catch of its own; both callers run it inside their try blocks, so
        /// its failures are logged there.
        /// </summary>
        internal void SetupAdditionalEncryptionPolicySettings()
        {
            this.logger.LogDebug("Setting up Additional Encryption policy settings.");

            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "EnableBDEWithNoTPM", 1);
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseAdvancedStartup", 1);
            // Value 2 goes to all four TPM startup options alike, compared with 0 in enforced
            // passphrase mode and 0 or 1 in enforced TPM mode.
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPM", 2 );
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPMKey", 2 );
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPMKeyPin", 2 );
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPMPIN", 2 );
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "OSEnablePrebootInputProtectorsOnSlates", 0x00000001);
        }

        /// <summary>
        /// Called only from the enforced passphrase path, after EnableBDEWithNoTPM has been set to
        /// 1.
        /// </summary>
        private void DisableAllTpmGpoRegistriesForEncryption()
        {
            this.logger.LogDebug("Disabling all Tpm Gpo registries for Encryption.");

            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPM", 0 );
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPMKey", 0 );
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPMKeyPin", 0 );
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPMPIN", 0 );
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseEnhancedPin", 0 );
        }

        /// <summary>
        /// UseTPMKey and UseTPMKeyPin are always 0; for example, Tpm gives UseTPM 1 and UseTPMPIN
        /// 0, while any other type, including TpmAndStartupPin, gives UseTPM 0 and UseTPMPIN 1.
        /// </summary>
        private void EnableTpmGpoRegistryKeysAsConfigured(EncryptionDetails encryptionDetails, ProtectorType protectorType)
        {
            this.logger.LogDebug("Enabling Tpm Gpo registry keys as configured = {ProtectorType}." , protectorType );

            // Set to 0, the opposite of the profile and permissive writes, so calling
            // SetUpBitlockerProfileGpoSettings afterwards would set it back to 1.
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "EnableBDEWithNoTPM", 0x00000000);
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseAdvancedStartup", 0x00000001);
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPMKey", 0 );
            this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPMKeyPin", 0 );
            
            if (protectorType == ProtectorType.Tpm)
            {
                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPM", 1 );
                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPMPIN", 0 );
            }
            else
            {
                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPM", 0 );
                this.GenericRegistryHelper.AddOrUpdateToRegistry(FveHub, "UseTPMPIN", 1 );
            }
        }
    }
}
