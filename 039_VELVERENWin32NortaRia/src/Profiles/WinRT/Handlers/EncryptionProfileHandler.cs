/*
 * Applies a BitLocker encryption profile and removes it again, passing the work to an
 * orchestrator. A profile can arrive as a provisioning characteristic or as a stored profile group
 * id. Both paths end in an encrypt call on the orchestrator. The characteristic path first checks
 * the database for existing encryption profile groups and returns Fail if it finds any.
 * Uninstalling by group id reads a stored unenrollment setting and asks the orchestrator to
 * decrypt. Encrypt and decrypt calls run one at a time under a process-wide lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using Core.Business;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Orchestrator;
using EvviNo.Hub.Win32Agent.ClientCommunication;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
  public class EncryptionProfileHandler : IProfileHandler, IEncryptionProfileHandler
  {
    private readonly IProfileHelper profileHelper;
    private readonly IProfileGroupBusiness profileGroupBusiness;
    private readonly IBitLockerOrchestrator bitLockerOrchestrator;
    private readonly IParserHelper parserHelper;
    private readonly ILogger<EncryptionProfileHandler> logger;

    /// <summary>
    /// Static and sized 1, so at most one encrypt or decrypt call runs at once across every
    /// instance of this handler in the process.
    /// </summary>
    private static readonly SemaphoreSlim BitlockerLock = new SemaphoreSlim(1, 1);

    public EncryptionProfileHandler(IProfileHelper profileHelper, IProfileGroupBusiness profileGroupBusiness,
      IBitLockerOrchestrator bitLockerOrchestrator, IHandlePostEnrollmentUi handlePostEnrollment, IParserHelper parserHelper,
      ILogger<EncryptionProfileHandler> logger)
    {
      this.profileHelper = profileHelper;
      this.profileGroupBusiness = profileGroupBusiness;
      this.bitLockerOrchestrator = bitLockerOrchestrator;
      this.parserHelper = parserHelper;
      this.logger = logger;
    }

    public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
    {
      try
      {
        parserHelper.GetProvisioningDoc(characteristic.CompletePayLoad);
        var encryptionProfileEntity = (EncryptionProfileEntity)parserHelper.GetProfileEntity(characteristic);
        if (encryptionProfileEntity != null)
        {
          // Copies the characteristic's LoadedOnlyDeviceContext flag onto the details that go to
          // the orchestrator; a null entity skips the copy.
          encryptionProfileEntity.EncryptionDetails.LoadedOnlyDeviceContext = characteristic.LoadedOnlyDeviceContext;
        }
        return await StartProcessingEncryptionProfileAsync(encryptionProfileEntity, isLocalEnforcement).ConfigureAwait(false);
      }
      catch (Exception e)
      {
        logger.LogError(e, $"Unable to install Encryption profile.");
        return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Fail };
      }
    }

    /// <summary>
    /// Unlike the characteristic overload, this path does not check the database for existing
    /// encryption groups before encrypting.
    /// </summary>
    public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
    {
      try
      {
        var profileSettings = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
        var encryptionProfileEntity = (EncryptionProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.encryption", profileSettings);
        var executionStatus = await StartBitlockerExecutionAsync(encryptionProfileEntity, isLocalEnforcement).ConfigureAwait(false); 

        return new ExecutionResult() { ExecutionStatus = executionStatus };
      }
      catch (Exception e)
      {
        logger.LogError(e, $"Unable to install encryption profile.");
        return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Fail };
      }
    }

    /// <summary>
    /// Uninstall works only through the profile group id overload.
    /// </summary>
    public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
    {
      throw new NotSupportedException();
    }

    public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
    {
      // The lock is awaited before the try block, so the finally block releases it only after it
      // was actually acquired.
      await BitlockerLock.WaitAsync().ConfigureAwait(false);
      try
      {
        // The stored SystemEncryptionOnUnenrollment value is passed unchanged to DecryptAsync,
        // which decides how decryption is done.
        var unenrollDecryptionTypeKey = await profileHelper
          .GetProfileSettingByProfileGroupIdAsync("com.lanvaren.winrt.encryption", "SystemEncryptionOnUnenrollment").ConfigureAwait(false);

        // Exceptions are not caught here and reach the caller, but the finally block still
        // releases the lock.
        var result = await bitLockerOrchestrator.DecryptAsync(unenrollDecryptionTypeKey).ConfigureAwait(false);
        return result;
      }
      finally
      {
        BitlockerLock.Release();
      }
    }

    public Task<ExecutionResult> InstallProfileUsersProcessAsync(Agent.Entity.Ipc.IpcEntity ipcProfileEntity)
    {
      throw new NotSupportedException();
    }

    public ExecutionResult UninstallProfileUsersProcess(Agent.Entity.Ipc.IpcEntity ipcProfileEntity)
    {
      throw new NotSupportedException();
    }


    private async Task<ExecutionResult> StartProcessingEncryptionProfileAsync(EncryptionProfileEntity encryptionProfileEntity, bool isLocalEnforcement = false)
    {
      logger.LogDebug("Started Processing Encryption Profile.");
      ExecutionStatus executionStatus;
      try
      {
        // Any stored encryption profile group blocks the install: with one group, Length is 1, the
        // check returns true and the result is Fail without encrypting; with none, encryption
        // runs.
        executionStatus = await CheckIfProfileExistInDatabaseAsync().ConfigureAwait(false)
          ? ExecutionStatus.Fail
          :
          await StartBitlockerExecutionAsync(encryptionProfileEntity, isLocalEnforcement).ConfigureAwait(false);
      }
      catch (Exception e)
      {
        this.logger.LogError("{Exception}", e);
        executionStatus = ExecutionStatus.Fail;
      }
      return new ExecutionResult() { ExecutionStatus = executionStatus };
    }

    /// <summary>
    /// Returns the orchestrator's status as it is; exceptions propagate after the lock is released.
    /// </summary>
    private async Task<ExecutionStatus> StartBitlockerExecutionAsync(EncryptionProfileEntity encryptionProfileEntity, bool isLocalEnforcement)
    {
      await BitlockerLock.WaitAsync().ConfigureAwait(false);
      try
      {
        logger.LogDebug("Encrypt invoked with isLocalEnforcement={LocalEnforcement}", isLocalEnforcement);
        var executeResult = await bitLockerOrchestrator
          .EncryptAsync(encryptionProfileEntity.EncryptionDetails, isLocalEnforcement)
          .ConfigureAwait(false);
        return executeResult;
      }
      finally
      {
        BitlockerLock.Release();
      }
    }

    private async Task<bool> CheckIfProfileExistInDatabaseAsync()
    {
      logger.LogDebug( "Checking if BitLocker Encryption exist in database.");
      var profileGroupModels = await profileGroupBusiness.SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.encryption")
        .ConfigureAwait(false);
      // A null result and an empty array both count as "not present".
      return profileGroupModels != null && profileGroupModels.Length != 0;
    }
  }
}
