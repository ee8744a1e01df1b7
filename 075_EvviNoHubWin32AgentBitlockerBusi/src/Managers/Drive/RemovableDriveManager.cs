/*
 * Manages BitLocker To Go on removable drives by queuing drive letters and encrypting them one at
 * a time. Each encryption adds a recovery key protector and a user-supplied passphrase protector,
 * saves the new protector details to the local DB, sends a user-specific sample to the server and
 * then starts encryption. Only after the server response lists the same key protector IDs as the
 * DB for a volume are that volume's local records deleted. The queue and semaphore are the only
 * mutable state shared between callers.
 */
namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive
{
    using LanvaRen.UEM.SamplesDataModel.BitLocker;

    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.GenericHelper;

    using Core.Business;
    using Core.Model;
    using Core.Provider;

    using Google.Protobuf;

    using Microsoft.Extensions.Logging;

    using Polly;
    using Polly.Retry;

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using EvviNo.Hub.Common.Extensions;
    using EvviNo.Hub.Device.Management.Models;
    using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.HubBitlockerInput;
    using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.AuthProtector;
    using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt;
    using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey;
    using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Sample;

    /// <summary>
    /// Coordinates drive discovery, protector creation, local persistence and server reporting for
    /// removable drives; EncryptAsync drives the other steps in a fixed order.
    /// </summary>
    public class RemovableDriveManager : IRemovableDriveManager
    {
        private readonly IDriveDetailsProvider driveDetailsProvider;

        private readonly IBitlockerRemovableDriveBusiness bitLockerRemovableDriveBusiness;

        private IEncryptManager EncryptManager { get; }

        private readonly IAgentSettingsProvider agentSettingsProvider;

        private readonly IBitlockerSampleSender bitlockerSampleSender;

        private readonly IRecoveryKeyManager recoveryKeyManager;

        private readonly IAuthProtectorManager authProtectorManager;

        private readonly IDriveManagementObjectHelper driveManagementObjectHelper;

        /// <summary>
        /// Drive letters waiting for encryption; the head entry stays in the queue until its
        /// encryption attempt has finished.
        /// </summary>
        private readonly UniqueQueue<string> driveEncryptionQueue = new UniqueQueue<string>();

        /// <summary>
        /// Initial and maximum count of one, so only one caller at a time drains the queue.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        private readonly IHubUserInputHelper hubUserInputHelper;

        private readonly IHelper helper;

        private readonly IUnifiedHandler unifiedHandler;

        private readonly ILogger<RemovableDriveManager> logger;

        public RemovableDriveManager(
            IHelper helper,
            IUnifiedHandler unifiedHandler,
            IDriveDetailsProvider driveDetailsProvider,
            IBitlockerRemovableDriveBusiness bitlockerRemovableDriveBusiness,
            IEncryptManager encryptManager,
            IAgentSettingsProvider agentSettingsProvider,
            IBitlockerSampleSender bitlockerSampleSender,
            IRecoveryKeyManager recoveryKeyManager,
            IAuthProtectorManager authProtectorManager,
            IDriveManagementObjectHelper driveManagementObjectHelper,
            IHubUserInputHelper hubUserInputHelper,
            [SuppressMessage("ReSharper", "SuppressMessage", Justification = AgentConstants.LoggerSuppressMessage)]
            ILogger<RemovableDriveManager> logger)
        {
            this.helper = helper;
            this.unifiedHandler = unifiedHandler;
            this.driveDetailsProvider = driveDetailsProvider;
            this.bitLockerRemovableDriveBusiness = bitlockerRemovableDriveBusiness;
            this.EncryptManager = encryptManager;
            this.agentSettingsProvider = agentSettingsProvider;
            this.bitlockerSampleSender = bitlockerSampleSender;
            this.recoveryKeyManager = recoveryKeyManager;
            this.authProtectorManager = authProtectorManager;
            this.driveManagementObjectHelper = driveManagementObjectHelper;
            this.hubUserInputHelper = hubUserInputHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true only when at least one new protector record was saved. It returns false
        /// when no drives are found, when every drive is already stored, when a save fails, or on
        /// any exception. For example, with three drives where the first is already stored, the
        /// second saves and the third fails, the result is false even though one record was
        /// written.
        /// </summary>
        public async Task<bool> SaveRemovableDriveInfoToDbAsync()
        {
            try
            {
                var driveInfos = this.driveDetailsProvider.GetRemovableDriveDetails();

                if (driveInfos == null || !driveInfos.Any())
                {
                    this.logger.LogDebug("Unable to fetch details or no Removable drive was found with protection status on.");
                    return false;
                }

                var counter = 0;

                foreach (var model in driveInfos)
                {
                    // Existing records are looked up per volume, and a record counts as already
                    // present only when both its key protector ID and its recovery key match.
                    var existingBitlockerRemovableDriveModels = await this.bitLockerRemovableDriveBusiness.GetBitLockerProtectorModelAsync(model.VolumeIdentifier)
                        .ConfigureAwait(false);

                    var driveFound = existingBitlockerRemovableDriveModels.FirstOrDefault(v =>
                        v.KeyProtectorId == model.KeyProtectorId &&
                        v.RecoveryKey == model.RecoveryKey);

                    if (driveFound != null)
                    {
                        this.logger.LogDebug("Skipping adding recovery key since it's already present in db for the drive - {friendlyName}.", model.FriendlyName);
                        continue;
                    }

                    var savedToDb = await this.bitLockerRemovableDriveBusiness.SaveBitLockerRemovableDriveProtectorAsync(model)
                        .ConfigureAwait(false);

                    if (!savedToDb)
                    {
                        this.logger.LogError("Unable to save recovery key for removable drive - {friendlyName} to DB. Skipping sending sample to server", model.FriendlyName);
                        // Stops at the first failed save, so later drives in the list are not
                        // processed.
                        return false;
                    }

                    counter++;
                }

                // A run in which every drive was skipped as already present also returns false.
                return counter != 0;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while saving Bitlocker To go drive information to DB");
                return false;
            }
        }

        /// <summary>
        /// Posts the stored sample and parses the reply as a protobuf
        /// RemovableDrivesSampleResponse. For each drive in the reply, it compares the key
        /// protector IDs stored for that volume with the IDs the server returned. The first drive
        /// whose ID sets agree has its local records deleted, and the method returns true. Every
        /// other path, including a null message, no matching drive or an exception, ends in false.
        /// </summary>
        public async Task<bool> SendAndValidateRemovableDriveSampleAsync()
        {
            try
            {
                var message = await this.bitlockerSampleSender.GetBitLockerSampleMessageAsync(VELVEREN.Win32.Agent.Entity.SampleType.UserSpecificSample).ConfigureAwait(false);

                if (message != null)
                {
                    // The endpoint is built fresh on each call because it depends on the current
                    // server name and the device UDID.
                    var endpoint = await this.GetBitlockerToGoEndpointAsync().ConfigureAwait(false);
                    var responseFromServer = await this.bitlockerSampleSender.PostBitlockerSampleAsync(message, endpoint, true).ConfigureAwait(false);

                    if (responseFromServer == null)
                    {
                        this.logger.LogError("Bitlocker to go server response returned null");
                        return false;
                    }

                    // ReSharper disable once RedundantSuppressNullableWarningExpression
                    var response = RemovableDrivesSampleResponse.Parser.ParseFrom(responseFromServer!);
                    this.logger.LogDebug("Bitlocker To go Sample Response status - {status}", (response != null));

                    foreach (var drive in response.BitlockerDriveDetails)
                    {
                        // All stored drives are reloaded on every iteration, so deletions made
                        // earlier in the loop are reflected.
                        var bitLockerDriveModels = await this.bitLockerRemovableDriveBusiness.GetAllBitLockerRemovableDrivesAsync().ConfigureAwait(false);

                        var recoveryKeysInDb = bitLockerDriveModels
                            .Where(d => d.VolumeIdentifier == drive.VolumeIdentifier)
                            .Select(d => d.KeyProtectorId).ToList();
                        var recoveryKeysInResponse = drive.KeyProtectors.Select(kp => kp.KeyProtectorId).ToList();

                        // Order is ignored: DB {A, B} against response {B, A} matches, while DB
                        // {A} against response {A, B} fails on the count check.
                        var areRecoveryKeysSame = recoveryKeysInDb.Count == recoveryKeysInResponse.Count
                                                  && recoveryKeysInDb.All(key =>
                                                      recoveryKeysInResponse.Contains(key));

                        if (areRecoveryKeysSame)
                        {
                            this.logger.LogDebug("Removing Keyprotectors from DB as its sent to server successfully.");
                            await this.bitLockerRemovableDriveBusiness.DeleteAllBitLockerRemovableDriveModelAsync(drive.VolumeIdentifier).ConfigureAwait(false);
                            // Returns after the first matching drive; any later drives in the
                            // response are not examined.
                            return true;
                        }

                        this.logger.LogDebug("Keyprotectors from DB are not present in server response.");
                    }
                }
                else
                {
                    this.logger.LogError("Unable to get BitLocker sample message");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while sending and validation sample response for Bitlocker To go Sample Response- ");
            }

            return false;
        }

        /// <summary>
        /// The drive is enqueued before waiting on the semaphore. A caller that is blocked while
        /// another caller drains the queue may therefore have its drive encrypted by that caller
        /// and then find the queue empty. Peek and Dequeue bracket the call so the drive is removed
        /// only after its attempt completes. EncryptAsync catches its own exceptions, so the
        /// dequeue always runs.
        /// </summary>
        public async Task AddToEncryptQueueAsync(string driveName)
        {
            this.driveEncryptionQueue.Enqueue(driveName);

            await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                while (this.driveEncryptionQueue.Count != 0)
                {
                    var driveToEncrypt = this.driveEncryptionQueue.Peek();
                    var status = await this.EncryptAsync(driveToEncrypt).ConfigureAwait(false);
                    this.driveEncryptionQueue.Dequeue();

                    this.logger.LogInformation("BitLocker to go encrypt status - {isSuccess}", status);
                }
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Returns true both when the drive is skipped as already encrypted, in progress or locked,
        /// and when encryption has been started. It returns false when no volume matches, no
        /// password is given, adding a protector fails, nothing new is saved to the DB, or an
        /// exception occurs. Protectors are added before anything is persisted, and encryption
        /// starts only after the DB save and the server send have been attempted.
        /// </summary>
        private async Task<bool> EncryptAsync(string driveName)
        {
            try
            {
                this.logger.LogDebug("Initiating Bitlocker to go Encryption");

                // get the drive to encrypt
                var managementObject = this.driveDetailsProvider.GetEncryptableVolumes()
                    .FirstOrDefault(v => v.DriveLetter == driveName);

                if (managementObject == null)
                {
                    this.logger.LogDebug("unable to find {driveName} drive", driveName);
                    return false;
                }

                var (conversionStatus, encryptionPercentage) = this.driveManagementObjectHelper.GetConversionStatus(managementObject);

                // Only a volume that is fully decrypted, at zero percent and unlocked goes on; any
                // other state is reported as success without changes.
                if (conversionStatus != ConversionStatusType.FullyDecrypted ||
                    encryptionPercentage != 0 ||
                    this.driveManagementObjectHelper.GetLockStatus(managementObject))
                {
                    this.logger.LogDebug("Skipping to encrypt drive - {driveName} as its already encrypted or in progress", driveName);
                    return true;
                }

                // Get bitlocker to go config from server
                var (encryptionType, encryptionMethod, usedSpaceEncryption) = await this.EncryptManager.GetBitLockerToGoDetailsAsync().ConfigureAwait(false);

                // get password from user
                var password = await this.hubUserInputHelper.GetInputFromUserAsync(
                    encryptionType,
                    ProtectorType.Passphrase,
                    isEnhancedPinRequired: false,
                    isBitlockerToGoPrompt: true, driveName).ConfigureAwait(false);

                // An empty or cancelled prompt aborts before any protector is added, so the drive
                // is left unchanged.
                if (string.IsNullOrEmpty(password))
                {
                    this.logger.LogError("Unable to get bitlocker to go password from user.");
                    return false;
                }

                this.logger.LogDebug("Encrypting bitlocker to go drive - {driveName}", driveName);

                // once got the input, proceed to encrypt
                // add recovery key
                var recoveryKeyProtector = this.recoveryKeyManager.AddRecoveryKey(managementObject);

                // An ID that is null, empty or an empty GUID is treated as failure to add the
                // recovery key.
                if (recoveryKeyProtector.IsNullOrEmptyOrEmptyGuid())
                {
                    this.logger.LogError("Error occurred while adding numerical password protector for drive - {driveName}", driveName);
                    return false;
                }

                // add password
                var areAuthProtectorAdded = this.authProtectorManager.AddStartupPassphrase(managementObject, password!);

                if (!areAuthProtectorAdded)
                {
                    this.logger.LogError("Error occurred while adding password protector for drive - {driveName}", driveName);
                    // Removes the recovery key added just before, so a failed passphrase does not
                    // leave a drive with only a recovery key protector.
                    this.recoveryKeyManager.RemoveRecoveryKey(managementObject, recoveryKeyProtector);
                    return false;
                }

                // This rescans every removable drive rather than only this one, and returns false
                // when nothing new was saved. On false the method returns before encryption
                // starts, and the protectors already added stay on the drive.
                var savedToDb = await this.SaveRemovableDriveInfoToDbAsync().ConfigureAwait(false);
                this.logger.LogDebug("Bitlocker to go data stored to DB - {response}", savedToDb);

                if (!savedToDb)
                {
                    return false;
                }

                var status = await this.SendAndValidateRemovableDriveSampleAsync().ConfigureAwait(false);
                this.logger.LogDebug("Bitlocker to go Sample Send Status {response}", status);

                // A failed send does not stop encryption; instead the setting below records that
                // the sample was not delivered.
                if (!status)
                {
                    this.logger.LogError("Error occurred while adding password protector for drive - {driveName}", driveName);
                    await this.agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel
                    {
                        Key = "BitlockerToGoEventSampleSent",
                        Value = "false"
                    }).ConfigureAwait(false);
                }

                // Encryption is started only after the protectors exist and their details are
                // stored locally, so the recovery key is available even if the server never
                // received it.
                this.EncryptManager.EncryptRemovableDrive(managementObject, usedSpaceEncryption, encryptionMethod);
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error occurred while encrypting bitlocker to go drive");
                return false;
            }
        }

        /// <summary>
        /// Builds the per-device endpoint from the https scheme, the configured server name, the
        /// path deviceservices/bitlockertogo and the device UDID as the last path segment.
        /// </summary>
        private async Task<string> GetBitlockerToGoEndpointAsync()
        {
            var hostname = "https://" + this.helper.GetServerName();
            var deviceUdid = await this.unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
            var endpoint = $"{hostname}/deviceservices/bitlockertogo/{deviceUdid}";
            this.logger.LogDebug("Saving Recovery Key Sample directly to DB using b2go endpoint {endpoint}", endpoint);
            return endpoint;
        }
    }
}
