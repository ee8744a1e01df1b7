/*
 * Installs a custom-settings profile by unpacking its embedded provisioning document into
 * characteristics and handing each one to the handler the factory creates for it. Both install
 * entry points load the entity and then call InstallProfileFromEntityAsync, which installs the
 * characteristics in order and stops at the first Failed result. Any exception is logged and
 * reported as Failed. Removal by group id parses a separate remove document and uninstalls each
 * characteristic in turn. It records Failed on an individual failure but carries on with the rest.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    public class CustomSettingsProfileHandler : IProfileHandler
    {
        private readonly ILogger<CustomSettingsProfileHandler> logger;
        private readonly IParserHelper parserHelper;
        private readonly IProfileHelper profileHelper;
        /// <summary>
        /// Resolves the nested handler for each characteristic. It is checked for null in the
        /// constructor because both installing and removing depend on it.
        /// </summary>
        private readonly IProfileHandlerFactory profileHandlerFactory;

        public CustomSettingsProfileHandler(IParserHelper parserHelper, IProfileHelper profileHelper, IProfileHandlerFactory profileHandlerFactory, ILogger<CustomSettingsProfileHandler> logger)
        {
            Enforce.NotNull(profileHandlerFactory, nameof(profileHandlerFactory));
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.profileHandlerFactory = profileHandlerFactory;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                var customSettingsProfileEntity = (CustomSettingsProfileEntity)parserHelper.GetProfileEntity(characteristic);
                return await InstallProfileFromEntityAsync(customSettingsProfileEntity).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Installation of custom settings profile failed.");
            }
            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failed };
        }

        /// <inheritdoc />
        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                var characteristicSettings = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                // Parses with the custom-settings payload type string; if the parser returns
                // another entity type, the cast throws and the result is Failed.
                var customSettingsProfileEntity = (CustomSettingsProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.customsettings", characteristicSettings);
                return await InstallProfileFromEntityAsync(customSettingsProfileEntity).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to install custom settings profile.");
            }

            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failed };
        }

        // <inheritdoc />
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc />
        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc />
        public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            // Starts as Success and can only be lowered to Failed, so one failing characteristic
            // marks the whole removal Failed.
            var profileStatus = new ExecutionResult { ExecutionStatus = ExecutionStatus.Success };
            try
            {
                var characteristicSettings = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                var customProfileEntity = (CustomSettingsProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.customsettings", characteristicSettings);
                // If the remove document does not parse, reading Characteristics throws, and the
                // outer catch reports Failed without removing any characteristic.
                var characteristics = parserHelper.GetProvisioningDoc(customProfileEntity.CustomSettingsRemove).Characteristics;

                foreach (var characteristic in characteristics)
                {
                    try
                    {
                        // A missing handler or a Failed result marks the profile Failed, but the
                        // loop continues, so the remaining characteristics are still removed.
                        var profileHandler = profileHandlerFactory.CreateObject(characteristic);
                        var installResult = profileHandler != null ? await profileHandler.UnInstallProfileAsync(characteristic).ConfigureAwait(false) : null;
                        if (installResult == null || installResult.ExecutionStatus == ExecutionStatus.Failed)
                        {
                            profileStatus.ExecutionStatus = ExecutionStatus.Failed;
                            logger.LogError("UnInstallProfile failed for Payload {characteristic}.", characteristic);
                        }
                    }
                    catch (NotImplementedException)
                    {
                        // A handler that does not support removal throws NotImplementedException;
                        // this is logged at debug level and leaves the status unchanged.
                        logger.LogDebug("UnInstallProfile is not implemented for custom type {characteristic}.", characteristic);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception, including one thrown by a single nested handler, lands here
                // and ends the loop, so later characteristics are not removed.
                profileStatus.ExecutionStatus = ExecutionStatus.Failed;
                logger.LogError("{Exception}", ex);
            }
            return profileStatus;
        }

        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity)
        {
            throw new NotImplementedException();
        }

        private async Task<ExecutionResult> InstallProfileFromEntityAsync(CustomSettingsProfileEntity customProfileEntity)
        {
            // A null document throws ParseException, which the calling install entry point
            // catches, logs and turns into Failed.
            var profileDoc = parserHelper.GetProvisioningDoc(customProfileEntity.CustomSettingsInstall);
            if (profileDoc == null)
            {
                throw new System.Management.Automation.ParseException("Not able to parse the Command!!!");
            }
            var characteristics = profileDoc.Characteristics;
            var profileStatus = new ExecutionResult { ExecutionStatus = ExecutionStatus.Success };
            for (int i = 0; i < characteristics.Length; i++)
            {
                // A characteristic with no matching handler is skipped and does not change the
                // status.
                var profileHandler = profileHandlerFactory.CreateObject(characteristics[i]);
                if (profileHandler != null)
                {
                    var installResult = await profileHandler.InstallProfileAsync(characteristics[i], false).ConfigureAwait(false);
                    // A Success result keeps the current status, while any other result replaces
                    // it. For example, with results Success then Failed, the second handler's
                    // Failed result is returned, the third characteristic is never installed, and
                    // the first stays installed.
                    profileStatus = installResult.ExecutionStatus == ExecutionStatus.Success ? profileStatus : installResult;
                    if (installResult.ExecutionStatus == ExecutionStatus.Failed)
                    {
                        break;
                    }
                }
            }
            return profileStatus;
        }
    }
}
