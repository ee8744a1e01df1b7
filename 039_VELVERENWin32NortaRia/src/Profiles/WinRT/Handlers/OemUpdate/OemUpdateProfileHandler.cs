/*
 * Applies and removes an OEM update profile through the DCU tool. Both public install entry points
 * resolve the profile into an OemUpdateProfileEntity and meet in the private InstallProfileAsync.
 * That method writes a policy XML, imports it, optionally passes a BIOS password, and locks the
 * settings. Both uninstall entry points ignore their argument and call the parameterless
 * UnInstallProfileAsync, which branches on the DCU version read once in the constructor. The
 * user-process methods are not supported and throw.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Bios;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    /// <summary>
    /// profile handling for OEM Update Settings
    /// </summary>
    public class OemUpdateProfileHandler : IProfileHandler
    {
        private readonly ILogger<OemUpdateProfileHandler> logger;

        private readonly IParserHelper parserHelper;

        private readonly IProfileHelper profileHelper;

        private IDcuCmdInstaller DcuCmdInstaller { get; }

        private IDcuFileHandler DcuFileHandler { get; }

        private IBiosPassword BiosPasswordHelper { get; }

        private IDcuHelper DcuHelper { get; }

        /// <summary>
        /// Captured once at construction. A null value makes every install and uninstall return
        /// Failed without running anything.
        /// </summary>
        private Version DcuVersion { get; }

        /// <summary>
        /// The version is taken from the helper immediately, so a DCU upgrade after this object is
        /// built is not seen.
        /// </summary>
        public OemUpdateProfileHandler(IDcuHelper dcuHelper, IDcuCmdInstaller dcuCmdInstaller,
            IDcuFileHandler dcuFileHandler, IBiosPassword biosPasswordHelper,
            IParserHelper parserHelper, IProfileHelper profileHelper,
            ILogger<OemUpdateProfileHandler> logger)
        {
            DcuHelper = dcuHelper;
            DcuCmdInstaller = dcuCmdInstaller;
            DcuFileHandler = dcuFileHandler;
            BiosPasswordHelper = biosPasswordHelper;
            DcuVersion = DcuHelper.GetVersionOfDcu();
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Install Profile
        /// </summary>
        /// <param name="profileGroupId">Profile GroupId</param>
        /// <param name="isLocalEnforcement">indicated it is a daemon/checkin process</param>
        /// <returns>Execution Result</returns>
        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                logger.LogDebug("DellCommandUpdate version: {DcuVersion}", DcuVersion);
                var profileSettings = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                // If the parser returns a different entity type, the cast throws
                // InvalidCastException, which the catch below turns into Failed.
                var profileEntity = (OemUpdateProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.oem", profileSettings);
                // Because this call is awaited inside the try block, exceptions from the whole
                // install are caught here.
                return await InstallProfileAsync(profileEntity).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Installation of OEM profile failed.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }

        /// <summary>
        /// Install Profile from Context Characteristic
        /// </summary>
        /// <param name="characteristic">profile Characteristic</param>
        /// <param name="isLocalEnforcement">indicated it is a daemon/checkin process</param>
        /// <returns>Execution Result</returns>
        public Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            // Parse the xml and create different profile policies for supported DCU versions
            try
            {
                logger.LogDebug("Install Profile From Characteristic Payload {Payload}", characteristic.Payload);
                // The task is returned without being awaited. This catch only sees synchronous
                // throws, such as a null characteristic when Payload is read.
                return InstallProfileFromCharacteristicAsync(characteristic);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Installation of OEM profile failed.");
                return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed });
            }
        }

        /// <summary>
        /// UnInstall Profile By Characteristic
        /// </summary>
        /// <param name="characteristic">characteristic</param>
        /// <returns>Execution Result</returns>
        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            try
            {
                // The characteristic is not used; this overload and the group-id overload both end
                // in the same version-based uninstall.
                return UnInstallProfileAsync();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Uninstall of OEM profile failed.");
                return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed });
            }
        }

        /// <summary>
        /// UnInstall Profile By GroupId
        /// </summary>
        /// <param name="profileGroupId">Profile GroupId</param>
        /// <returns>Execution Result</returns>
        public Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            try
            {
                return UnInstallProfileAsync();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Uninstall of OEM profile failed.");
                return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failed });
            }
        }

        /// <summary>
        /// The per-user IPC install and uninstall paths both throw NotSupportedException for this
        /// profile.
        /// </summary>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            throw new NotSupportedException();
        }

        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// UnInstall Profile Asynchronously
        /// </summary>
        /// <returns>Execution Result</returns>
        private async Task<ExecutionResult> UnInstallProfileAsync()
        {
            try
            {
                // A null version comes from GetVersionOfDcu in the constructor and stops the
                // uninstall before any file or command work.
                if (DcuVersion == null)
                {
                    logger.LogError("DellCommandUpdate is not installed, skip installing OemUpdatesProfile");
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                }

                // Both collaborators are required by the branches below, so a missing one ends the
                // uninstall early.
                if (DcuCmdInstaller == null || DcuFileHandler == null)
                {
                    logger.LogError("The installed DCU version {DcuVersion} is not supported, skip installing OemUpdatesProfile", DcuVersion);
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                }

                // UnInstall for versions less than or equal to 2.4.0
                if (DcuVersion.CompareTo(new Version("2.4.0")) <= 0)
                {
                    // Versions up to and including 2.4.0 are reset by writing an empty policy,
                    // saving it and importing it. If the empty XML cannot be created, the result
                    // is Failed.
                    if (DcuFileHandler.CreateEmptyPolicyXml())
                    {
                        var policyFilePath = DcuFileHandler.GetPolicyXmlPath();

                        if (string.IsNullOrEmpty(policyFilePath))
                        {
                            logger.LogError("DCU policyFilePath is empty");
                            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                        }
                        logger.LogDebug("policyFilePath: {policyFilePath}", policyFilePath);

                        // The file is saved before the import command runs, so the import sees the
                        // empty policy.
                        DcuFileHandler.SavePolicyXmlFile(policyFilePath);

                        return await DcuCmdInstaller.ImportSettingsAsync().ConfigureAwait(false);
                    }

                    logger.LogError("DCU policy XML creation failed");
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                }

                // Uninstall for version greater than or equal to 3.1.0

                if (DcuVersion.CompareTo(new Version("3.1.0")) >= 0)
                {
                    // Versions 3.1.0 and above use a single restore-defaults command. A version
                    // such as 3.0.0 matches neither branch and falls through to the Failed result
                    // at the end.
                    return await DcuCmdInstaller.RestoreDefaultSettingsAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "UnInstallProfile exception.");
            }
            // Reached for versions between 2.4.0 and 3.1.0 and after any caught exception.
            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
        }

        /// <summary>
        /// InstallProfileAsync
        /// </summary>
        /// <param name="characteristic">characteristic</param>
        /// <returns>Execution Result</returns>
        private Task<ExecutionResult> InstallProfileFromCharacteristicAsync(Characteristic characteristic)
        {
            // Parse the xml and create different profile policies for supported DCU versions
            try
            {
                logger.LogDebug("CreatePolicyXml {Payload}", characteristic.Payload);

                // The cast throws if the characteristic does not parse into an
                // OemUpdateProfileEntity; the catch below reports that as Failed.
                var profileEntity = (OemUpdateProfileEntity)parserHelper.GetProfileEntity(characteristic);

                // Returned unawaited, so exceptions thrown while the async install runs surface
                // through this task rather than in the catch below.
                return InstallProfileAsync(profileEntity);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Installation of OEM profile failed.");
                return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed });
            }
        }

        /// <summary>
        /// InstallProfileAsync
        /// </summary>
        /// <param name="profileEntity">ProfileEntity</param>
        /// <returns>Execution Result</returns>
        private async Task<ExecutionResult> InstallProfileAsync(OemUpdateProfileEntity profileEntity)
        {
            // We cannot blindly create policy xml of the version and install it,
            // since DCU may not support the features in the profile and throw an error.

            if (DcuVersion == null)
            {
                // Every install fails here when the version lookup in the constructor returned
                // null.
                logger.LogError("DellCommandUpdate is not installed, skip installing OemUpdatesProfile");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }

            if (DcuCmdInstaller == null || DcuFileHandler == null)
            {
                logger.LogError("The installed DCU version {DcuVersion} is not supported, skip installing OemUpdatesProfile", DcuVersion);
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
            // If CreatePolicyXml returns false, no file is saved and no command runs; the result
            // is the Failed at the end.
            if (DcuFileHandler.CreatePolicyXml(profileEntity))
            {
                var policyFilePath = DcuFileHandler.GetPolicyXmlPath();

                if (string.IsNullOrEmpty(policyFilePath))
                {
                    logger.LogError("DCU policyFilePath is empty");
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                }
                logger.LogDebug("policyFilePath: {policyFilePath}", policyFilePath);

                // The policy is saved before the import runs, and the import outcome is held until
                // after the BIOS password step.
                DcuFileHandler.SavePolicyXmlFile(policyFilePath);

                var importSettingsResult = await DcuCmdInstaller.ImportSettingsAsync().ConfigureAwait(false);

                // The BIOS password step runs whatever the import outcome, and only when a
                // non-empty password is returned. Its result is only logged and never changes the
                // value this method returns.
                var biosPassword = await BiosPasswordHelper.GetPasswordAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(biosPassword))
                {
                    var biosPasswordResult = await DcuCmdInstaller.SetBiosPasswordAsync(biosPassword).ConfigureAwait(false);
                    logger.LogInformation("Update of BIOS password to DCU is {ExecutionStatus}", biosPasswordResult.ExecutionStatus);
                }
                // Settings are locked only after a successful import, and the lock result becomes
                // the overall result. A failed import is returned as is and the settings stay
                // unlocked.
                if (importSettingsResult.ExecutionStatus == ExecutionStatus.Success)
                {
                    return await DcuCmdInstaller.LockSettingsAsync(true).ConfigureAwait(false);
                }

                return importSettingsResult;
            }

            logger.LogError("Could not create policy XML");
            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
        }
    }
}
