/*
 * Keeps the BitLocker key protectors on the operating system volume in line with an encryption
 * policy by choosing a passphrase, TPM plus startup PIN or plain TPM protector, removing
 * protectors of the other kinds and adding the chosen one. AddAuthProtectorsAsync is the entry
 * point and hands off to AddSpecifiedProtectorAndRecoveryProtectorsAsync or
 * AddBasicProtectorOnOsDriveAsync. A protector counts as this agent's own when its ID on the
 * volume equals the ID stored in agent settings, which is saved only after a successful add.
 * Minimum lengths last used sit in the registry under SOFTWARE\LANVAREN, and
 * "BitlockerPendingUserInput" marks that a PIN or passphrase must still be collected from a user.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.WMI;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System.Runtime.Versioning;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.HubBitlockerInput;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Policy;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.TPM;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.AuthProtector;

/// <summary>
/// The class holds no mutable state of its own, so every call re-reads the volume, the TPM, the
/// registry and the agent settings before deciding what to change.
/// </summary>
[SupportedOSPlatform("windows")]
public class AuthProtectorManager : IAuthProtectorManager
{
    public AuthProtectorManager(IHubUserInputHelper bitLockerInputHelper,
        IGenericRegistryHelper genericRegistryHelper, IWmiHelper wmiHelper, IVolumeProvider volumeProvider,
        ITpmManager tpmManager, IAgentSettingsProvider agentSettingsProvider,
        IDriveManagementObjectHelper driveManagementObjectHelper, IHelper helper,
        IPolicyManager policyManager, ILogger<AuthProtectorManager> logger)
    {
        BitLockerInputHelper = bitLockerInputHelper;
        GenericRegistryHelper = genericRegistryHelper;
        WmiHelper = wmiHelper;
        VolumeProvider = volumeProvider;
        TpmManager = tpmManager;
        AgentSettingsProvider = agentSettingsProvider;
        DriveManagementObjectHelper = driveManagementObjectHelper;
        Helper = helper;
        PolicyManager = policyManager;
        this.logger = logger;
    }

    private IHubUserInputHelper BitLockerInputHelper { get; }
    private IGenericRegistryHelper GenericRegistryHelper { get; }
    private IWmiHelper WmiHelper { get; }
    private IVolumeProvider VolumeProvider { get; }
    private ITpmManager TpmManager { get; }
    private IAgentSettingsProvider AgentSettingsProvider { get; }
    private IDriveManagementObjectHelper DriveManagementObjectHelper { get; }
    private IPolicyManager PolicyManager { get; }
    private IHelper Helper { get; }
    private readonly ILogger<AuthProtectorManager> logger;

    public async Task AddAuthProtectorsAsync(EncryptionDetails encryptionDetails)
    {
        // The passphrase branch is taken for a password-only policy, or for a TPM-only policy on a
        // device with no TPM where the policy allows falling back to a password; any other case
        // needs an initialized TPM.
        if (encryptionDetails.AuthenticationMode == BitlockerAuthenticationModeType.PasswordOnly ||
            (encryptionDetails.AuthenticationMode == BitlockerAuthenticationModeType.TpmOnly &&
             !TpmManager.IsPresent() && encryptionDetails.UsePasswordIfTpmNotAvailable))
        {
            var operatingSystemVolume = VolumeProvider.OperatingSystemVolume;
            // 8 is passed as the default minimum for passwords; for example a stored length of 10
            // under a policy minimum of 12 removes the old passphrase so the user has to enter a
            // longer one, while a stored 14 keeps it.
            if (IsUserAuthProtectorDeletionRequired(encryptionDetails.MinimumPasswordLength, "BitlockerMinPasswordLength",
                    8))
            {
                RemoveAuthProtectors(operatingSystemVolume, ProtectorType.Passphrase);
            }

            // TPM-based protectors are removed because the passphrase replaces them on this
            // volume.
            RemoveAuthProtectors(operatingSystemVolume, ProtectorType.TpmAndStartupPin);
            RemoveAuthProtectors(operatingSystemVolume, ProtectorType.Tpm);
            await AddSpecifiedProtectorAndRecoveryProtectorsAsync(operatingSystemVolume, encryptionDetails, ProtectorType.Passphrase)
                    .ConfigureAwait(false);
        }
        else if (TpmManager.IsInitialized())
        {
            var operatingSystemVolume = VolumeProvider.OperatingSystemVolume;
            // A TPM-only policy that enforces a PIN leads to a TPM plus PIN protector; any other
            // mode on an initialized TPM falls through to plain TPM protection.
            if (encryptionDetails.AuthenticationMode == BitlockerAuthenticationModeType.TpmOnly &&
                encryptionDetails.EnforceAuthenticationPin)
            {
                // 4 is passed as the default minimum for PINs, so a stored PIN length of 4 under a
                // policy minimum of 6 forces the old TPM plus PIN protector to be replaced.
                if (IsUserAuthProtectorDeletionRequired(encryptionDetails.MinimumPinLength, "BitlockerMinPinLength",
                        4))
                {
                    RemoveAuthProtectors(operatingSystemVolume, ProtectorType.TpmAndStartupPin);
                }

                RemoveAuthProtectors(operatingSystemVolume, ProtectorType.Passphrase);
                await AddSpecifiedProtectorAndRecoveryProtectorsAsync(operatingSystemVolume, encryptionDetails,
                    ProtectorType.TpmAndStartupPin).ConfigureAwait(false);
            }
            else
            {
                // Plain TPM needs no user input, so the PIN and passphrase protectors and the
                // pending-input flag are all cleared before a TPM protector is ensured.
                RemoveAuthProtectors(operatingSystemVolume, ProtectorType.TpmAndStartupPin);
                RemoveAuthProtectors(operatingSystemVolume, ProtectorType.Passphrase);
                await AgentSettingsProvider.DeleteAgentSettingAsync("BitlockerPendingUserInput").ConfigureAwait(false);
                await AddBasicProtectorOnOsDriveAsync(operatingSystemVolume, encryptionDetails).ConfigureAwait(false);
            }
        }
        else
        {
            // With no initialized TPM and no passphrase fallback, the volume's protectors are left
            // as they are.
            logger.LogError("TPM is not initialized on the device.");
        }
    }

    /// <summary>
    /// Adds a passphrase protector with an empty friendly name and reports success only when the
    /// call returns 0; the protector ID is only logged here.
    /// </summary>
    public bool AddStartupPassphrase(IEncryptableVolume encryptableVolume, string key)
    {
        var (retVal, volKeyProtId) = encryptableVolume.ProtectKeyWithPassPhrase(string.Empty, key);
        logger.LogInformation("MMI call Result. MethodName:ProtectKeyWithPassPhrase; ReturnValue:{ReturnValue}; VolumeKeyProtectorID:{VolumeKeyProtectorID}",
            retVal,
            volKeyProtId);
        return retVal == 0;
    }

    /// <summary>
    /// Decides whether a protector the user created earlier must be replaced because the policy now
    /// asks for a longer secret, using the length saved when it was created.
    /// </summary>
    private bool IsUserAuthProtectorDeletionRequired(int protectorLength, string registryKeyName, int osDefaultProtectorLength)
    {
        logger.LogDebug("Checking User AuthProtector Deletion Requirement.");
        // A missing or non-numeric registry value leaves the length at 0, which counts as deletion
        // required.
        int.TryParse(GenericRegistryHelper.GetValueFromRegistry("SOFTWARE\\LANVAREN", registryKeyName), out int bitLockerMinProtectorLength);
        logger.LogDebug("Previous BitLocker user protector Length: {bitLockerMinProtectorLength}", bitLockerMinProtectorLength);
        // A stored length below the OS default, such as 3 against a PIN default of 4, returns
        // false and keeps the protector; equal or greater lengths are kept as well.
        return bitLockerMinProtectorLength == 0 || (bitLockerMinProtectorLength >= osDefaultProtectorLength && bitLockerMinProtectorLength < protectorLength);
    }

    /// <summary>
    /// Has three outcomes: refresh policy registry keys for a protector the agent already owns,
    /// prompt a logged-on user for a new secret, or flag the input as pending for a later run.
    /// </summary>
    private async Task AddSpecifiedProtectorAndRecoveryProtectorsAsync(IEncryptableVolume operatingSystemVolume, EncryptionDetails encryptionDetails,
        ProtectorType protectorType)
    {
        logger.LogDebug("Adding Specified Protector and Recovery Protectors. ProtectorType {ProtectorType}, Context: {LoadedOnlyDeviceContext}", protectorType, encryptionDetails.LoadedOnlyDeviceContext);
        // The protector is already this agent's own, so nothing is added and the pending-input
        // flag is dropped.
        if (await IsProfileProtectorAsync(operatingSystemVolume, protectorType).ConfigureAwait(false))
        {
            logger.LogDebug("ProtectorType {ProtectorType} is already applied and in Hub.", protectorType);
            await AgentSettingsProvider.DeleteAgentSettingAsync("BitlockerPendingUserInput").ConfigureAwait(false);
            
            if (protectorType == ProtectorType.TpmAndStartupPin)
            {
                // The TPM-only protector is removed here only when the policy asks for protectors
                // to be enforced through the registry.
                if (encryptionDetails.ShouldEnforceProtectorsInRegistry)
                {
                    logger.LogDebug("TpmAndPin Protector is applied on the device and TPM protector is applied. Removing TPM protector.");
                    RemoveAuthProtectors(operatingSystemVolume, ProtectorType.Tpm);
                }
                await PolicyManager.SetUpRegistryKeysForTpmProtectionAsync(encryptionDetails, ProtectorType.TpmAndStartupPin)
                    .ConfigureAwait(false);
            }
            else
            {
                PolicyManager.SetUpRegistryKeysForPassphraseProtection(encryptionDetails);
            }
        }
        else if (encryptionDetails.LoadedOnlyDeviceContext == false &&
                 Helper.IsLoggedOn() == true && await Helper.IsValidUserSessionAsync().ConfigureAwait(false) == true)
        {
            // Prompting happens only outside a device-only context and when a user is logged on
            // with a valid session; the minimum length follows the protector type being added.
            var minimumLength = protectorType == ProtectorType.Passphrase
                ? encryptionDetails.MinimumPasswordLength
                : encryptionDetails.MinimumPinLength;
            await HandleUserInputAsync(operatingSystemVolume, encryptionDetails, protectorType, minimumLength,
                encryptionDetails.IsEnhancedPinAllowedAtStartup).ConfigureAwait(false);
        }
        else
        {
            // The flag lets a later run prompt the user; meanwhile a PIN policy still gets
            // TPM-only protection, while a passphrase policy adds nothing yet.
            await AgentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "BitlockerPendingUserInput",
                Value = bool.TrueString
            }).ConfigureAwait(false);

            if (protectorType == ProtectorType.TpmAndStartupPin)
            {
                await AddBasicProtectorOnOsDriveAsync(operatingSystemVolume, encryptionDetails)
                    .ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Removes the protector of the given type only when one is present, clearing its GPO registry
    /// settings first, and deletes only the first ID that GetProtectorId returns.
    /// </summary>
    private void RemoveAuthProtectors(IEncryptableVolume operatingSystemVolume, ProtectorType protectorType)
    {
        try
        {
            if (IsKeyProtectorAvailable(operatingSystemVolume, protectorType))
            {
                PolicyManager.RemoveGpoRegistrySettings(protectorType);
                var protectorId = GetProtectorId(operatingSystemVolume, protectorType);
                // The delete result is only logged; a failure here does not stop the caller.
                var retVal = operatingSystemVolume.DeleteKeyProtector(protectorId);
                logger.LogInformation("MMI call Result. MethodName:DeleteKeyProtector; ReturnValue:{ReturnValue}; VolumeKeyProtectorID:{VolumeKeyProtectorID}",
                    retVal,
                    protectorId);
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed so that callers can carry on with adding the
            // next protector.
            logger.LogError(ex, "Removal of Key Protectors failed.");
        }
    }

    /// <summary>
    /// Ensures a TPM-only protector exists; returns silently on a device with no TPM, and writes
    /// the TPM registry keys even when a protector is already present.
    /// </summary>
    private async Task AddBasicProtectorOnOsDriveAsync(IEncryptableVolume operatingSystemVolume,
        EncryptionDetails encryptionDetails)
    {
        if (!TpmManager.IsPresent())
        {
            return;
        }

        try
        {
            await PolicyManager.SetUpRegistryKeysForTpmProtectionAsync(encryptionDetails, ProtectorType.Tpm)
                .ConfigureAwait(false);
            if (DriveManagementObjectHelper.IsKeyProtectorAvailable(operatingSystemVolume, ProtectorType.Tpm))
            {
                logger.LogDebug("TPM Protector available for the drive {DriveLetter} before Encryption Profile.",
                    operatingSystemVolume.DriveLetter);
                return;
            }
            // An empty friendly name and null for the second argument are passed; a nonzero result
            // is logged but does not throw.
            var (retVal, volKeyProtId) = operatingSystemVolume.ProtectKeyWithTPM(string.Empty, null);
            logger.LogInformation("MMI call Result. MethodName:ProtectKeyWithTPM; ReturnValue:{ReturnValue}; VolumeKeyProtectorID:{VolumeKeyProtectorID}",
                retVal,
                volKeyProtId);
            if (retVal != 0)
            {
                logger.LogError("Could not add TPM protector on the Operating System drive.");
            }
        }
        catch (Exception ex)
        {
            // Unlike RemoveAuthProtectors, failures here are rethrown after logging, so they reach
            // the caller.
            logger.LogError(ex, "An error occurred while trying to execute the WMI method.");
            throw;
        }
    }

    /// <summary>
    /// Asks the user for a PIN or passphrase and adds the matching protector; an empty answer or
    /// any exception, including one from adding the protector, falls back to TPM-only protection
    /// for PIN policies and adds nothing for passphrase policies.
    /// </summary>
    private async Task HandleUserInputAsync(IEncryptableVolume operatingSystemVolume, EncryptionDetails encryptionDetails,
        ProtectorType protectorType, int minimumLength, bool isEnhancedPinRequired)
    {
        try
        {
            logger.LogDebug("Handle User Input ProtectorType {ProtectorType}, MinimumLength {MinimumLength}", protectorType, minimumLength);
            var startupPin = await BitLockerInputHelper.GetInputFromUserAsync(
                    minimumLength,
                    protectorType,
                    isEnhancedPinRequired,
                    false,
                    "")
                .ConfigureAwait(false);
            // The pending-input flag is cleared only when a non-empty value was entered; otherwise
            // it keeps whatever value it had.
            if (!string.IsNullOrEmpty(startupPin))
            {
                logger.LogDebug("Startup PIN provided by the user.");
                if (protectorType == ProtectorType.TpmAndStartupPin)
                {
                    await AddStartupPinAsync(operatingSystemVolume, startupPin, encryptionDetails).ConfigureAwait(false);
                }
                else if (protectorType == ProtectorType.Passphrase)
                {
                    await AddStartupPassphraseAsync(operatingSystemVolume, startupPin, encryptionDetails).ConfigureAwait(false);
                }

                await AgentSettingsProvider.DeleteAgentSettingAsync("BitlockerPendingUserInput").ConfigureAwait(false);
            }
            else
            {
                logger.LogError(
                    "Startup PIN is empty. Proceeding with profile installation without startup PIN.");
                if (protectorType != ProtectorType.Passphrase)
                {
                    await AddBasicProtectorOnOsDriveAsync(operatingSystemVolume, encryptionDetails)
                        .ConfigureAwait(false);
                }
            }
        }
        catch (Exception pinRetrievalException)
        {
            logger.LogError(pinRetrievalException,
                "Pin retrieval failed. Proceeding with profile installation without startup PIN.");
            if (protectorType != ProtectorType.Passphrase)
            {
                // If this fallback itself throws, the exception leaves the method because it is
                // raised inside the catch block.
                await AddBasicProtectorOnOsDriveAsync(operatingSystemVolume, encryptionDetails)
                    .ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Replaces the passphrase protector with the user's passphrase and records the outcome in
    /// agent settings.
    /// </summary>
    private async Task AddStartupPassphraseAsync(IEncryptableVolume operatingSystemVolume, string passphrase,
        EncryptionDetails encryptionDetails)
    {
        // The entered length becomes the stored minimum, and deleting the PIN length makes a later
        // PIN policy read 0 and replace any PIN protector; both are written before the add is
        // known to succeed.
        GenericRegistryHelper.AddOrUpdateToRegistry("SOFTWARE\\LANVAREN", "BitlockerMinPasswordLength", passphrase.Length);
        GenericRegistryHelper.DeleteFromRegistry("SOFTWARE\\LANVAREN", "BitlockerMinPinLength");
        RemoveAuthProtectors(operatingSystemVolume, ProtectorType.Passphrase);
        PolicyManager.SetUpRegistryKeysForPassphraseProtection(encryptionDetails);
        // The passphrase protector was removed just above, so the ID read after a successful add
        // refers to the new protector.
        var retVal = AddStartupPassphrase(operatingSystemVolume, passphrase);
        if (retVal)
        {
            var protectorId = GetProtectorId(operatingSystemVolume, ProtectorType.Passphrase);
            await AgentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "BitlockerPassphraseId",
                Value = protectorId
            }).ConfigureAwait(false);
        }

        // The failure flag is written on both outcomes, as "true" or "false".
        await
        AgentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel
        {
            Key = "BitLockerStartupPinFailure",
            Value = retVal ? "false" : "true"
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Replaces the TPM plus PIN protector with one using the user's PIN, updating the stored PIN
    /// length the same way as the passphrase case.
    /// </summary>
    private async Task AddStartupPinAsync(IEncryptableVolume operatingSystemVolume, string pin,
        EncryptionDetails encryptionDetails)
    {
        GenericRegistryHelper.AddOrUpdateToRegistry("SOFTWARE\\LANVAREN", "BitlockerMinPinLength", pin.Length);
        GenericRegistryHelper.DeleteFromRegistry("SOFTWARE\\LANVAREN", "BitlockerMinPasswordLength");
        RemoveAuthProtectors(operatingSystemVolume, ProtectorType.TpmAndStartupPin);
        await PolicyManager.SetUpRegistryKeysForTpmProtectionAsync(encryptionDetails, ProtectorType.TpmAndStartupPin)
            .ConfigureAwait(false);
        var (retVal, volKeyProtId) = operatingSystemVolume.ProtectKeyWithTPMAndPIN(string.Empty, pin, null);
        logger.LogInformation("MMI call Result. MethodName:ProtectKeyWithTPMAndPIN; ReturnValue:{ReturnValue}; VolumeKeyProtectorID:{VolumeKeyProtectorID}",
            retVal,
            volKeyProtId);
        // The ID is saved only on success, so IsProfileProtectorAsync treats a failed add as an
        // unknown protector next time.
        if (retVal == 0)
        {
            var protectorId = GetProtectorId(operatingSystemVolume, ProtectorType.TpmAndStartupPin);
            await AgentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "TpmAndPinProtectorID",
                Value = protectorId
            }).ConfigureAwait(false);
            await AgentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "BitLockerStartupPinFailure",
                Value = "false"
            }).ConfigureAwait(false);

            // The TPM-only protector is removed only after the PIN protector was added, so a
            // failed add never leaves the volume without TPM protection.
            RemoveAuthProtectors(operatingSystemVolume, ProtectorType.Tpm);
            await PolicyManager.SetUpRegistryKeysForTpmProtectionAsync(encryptionDetails, ProtectorType.TpmAndStartupPin)
                .ConfigureAwait(false);
        }
        else
        {
            await AgentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "BitLockerStartupPinFailure",
                Value = "true"
            }).ConfigureAwait(false);
            logger.LogInformation(
                "Trying to continue with encryption without startup pin.");
            // On failure the volume falls back to TPM-only protection and the failure flag stays
            // "true".
            await AddBasicProtectorOnOsDriveAsync(operatingSystemVolume, encryptionDetails).ConfigureAwait(false);
        }
    }


    private bool IsKeyProtectorAvailable(IEncryptableVolume operatingSystemVolume, ProtectorType protectorType)
    {
        return DriveManagementObjectHelper.IsKeyProtectorAvailable(operatingSystemVolume, protectorType);
    }

    /// <summary>
    /// Returns the first protector ID of the given type, or an empty string when there is none.
    /// </summary>
    private string GetProtectorId(IEncryptableVolume operatingSystemVolume,
        ProtectorType type)
    {
        try
        {
            // An empty array raises IndexOutOfRangeException here, which the catch turns into an
            // empty result.
            var keyProtectorArray = DriveManagementObjectHelper.GetSpecifiedKeyProtectors(operatingSystemVolume, type)[0];
            if (!string.IsNullOrEmpty(keyProtectorArray))
            {
                return keyProtectorArray;
            }
        }
        catch (IndexOutOfRangeException)
        {
            // No protector of this type is present on the volume.
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns true only when the agent setting for this type is non-empty and equals the current
    /// ID; for example a stored ID differing from the volume's first ID returns false and leads to
    /// a new prompt.
    /// </summary>
    private async Task<bool> IsProfileProtectorAsync(IEncryptableVolume operatingSystemVolume, ProtectorType protectorType)
    {
        var protectorId = GetProtectorId(operatingSystemVolume, protectorType);
        switch (protectorType)
        {
            case ProtectorType.TpmAndStartupPin:
                var tpmPinProtectorSetting =
                    await AgentSettingsProvider.GetSettingsAsync("TpmAndPinProtectorID").ConfigureAwait(false);
                if (string.IsNullOrEmpty(tpmPinProtectorSetting?.Value))
                {
                    logger.LogDebug("Unknown Protector: {protectorType}", protectorType);
                    return false;
                }
                if (tpmPinProtectorSetting.Value != protectorId)
                {
                    logger.LogDebug("Unknown Protector: {protectorType} with ProtectorId: {protectorId}", protectorType, protectorId);
                    return false;
                }
                logger.LogDebug("Protector found: {protectorType}", protectorType);
                return true;
            case ProtectorType.Passphrase:
                var bitlockerPassphraseSetting =
                    await AgentSettingsProvider.GetSettingsAsync("BitlockerPassphraseId").ConfigureAwait(false);
                if (string.IsNullOrEmpty(bitlockerPassphraseSetting?.Value))
                {
                    logger.LogDebug("Unknown Protector: {protectorType}", protectorType);
                    return false;
                }
                if (bitlockerPassphraseSetting.Value != protectorId)
                {
                    logger.LogDebug("Unknown Protector: {protectorType} with ProtectorId: {protectorId}", protectorType, protectorId);
                    return false;
                }

                logger.LogDebug("Protector found: {protectorType}", protectorType);
                return true;

            // Types other than TPM plus PIN and passphrase, such as plain TPM, always return
            // false.
            default:
                return false;
        }
    }
}
