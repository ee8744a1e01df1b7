using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.SingleAppMode;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    /// <summary>
    /// Represents the single app mode profile handler.
    /// </summary>
    public class SingleAppModeProfileHandler : IProfileHandler
    {
        /// <summary>
        /// The helper
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// The parse helper
        /// </summary>
        private readonly IParserHelper parserHelper;

        /// <summary>
        /// The profile helper
        /// </summary>
        private readonly IProfileHelper profileHelper;

        /// <summary>
        /// The registry helper
        /// </summary>
        private readonly IRegistryHelper registryHelper;

        /// <summary>
        /// The create process as user wrapper
        /// </summary>
        private readonly ICreateProcessAsUserWrapper createProcessAsUserWrapper;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<SingleAppModeProfileHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleAppModeProfileHandler"/> class.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="parserHelper">The parse helper.</param>
        /// <param name="profileHelper">The profile helper.</param>
        /// <param name="registryHelper">The registry helper.</param>
        /// <param name="createProcessAsUserWrapper">The create process as user wrapper.</param>
        /// <param name="logger">The logger</param>
        public SingleAppModeProfileHandler(IHelper helper, IParserHelper parserHelper, IProfileHelper profileHelper, IRegistryHelper registryHelper, ICreateProcessAsUserWrapper createProcessAsUserWrapper, ILogger<SingleAppModeProfileHandler> logger)
        {
            this.helper = helper;
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.registryHelper = registryHelper;
            this.createProcessAsUserWrapper = createProcessAsUserWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// Executes the single application mode command.
        /// </summary>
        /// <param name="assignedAccessCmdEnum">The assigned access command enum.</param>
        /// <param name="appName">Name of the app.</param>
        /// <returns>Command executed status</returns>
        public PowerShellCmdExecEnum ExecuteSingleAppModeCommand(SingleAppModeCmdEnum assignedAccessCmdEnum, string appName = "")
        {
            var commandResult = PowerShellCmdExecEnum.Failed;

            logger.LogDebug("Executing Single App Mode Command. Application Name {appName}", appName);

            try
            {
                switch (assignedAccessCmdEnum)
                {
                    case SingleAppModeCmdEnum.Set:
                        var userSessId = GetEoBoUserSecurityIdentifierFromRegistry();
                        if (string.IsNullOrEmpty(userSessId))
                        {
                            var nonAdminSIdList = this.GetNonAdminAccntSidList();
                            userSessId = nonAdminSIdList.FirstOrDefault();
                            if (userSessId is null)
                            {
                                logger.LogDebug("Non-admin user account : not found");
                                return PowerShellCmdExecEnum.Failed;
                            }
                        }

                        var scriptToSetAssignedAccess = string.Format("Set-AssignedAccess -AppName {0} -UserSID {1}", appName, userSessId);
                        commandResult = ExecuteSingleAppModePowerShellCmd("SetAssignedAccess", appName, userSessId);
                        logger.LogDebug("Set Assigned Access Command:{scriptToSetAssignedAccess}", scriptToSetAssignedAccess);
                        break;
                    case SingleAppModeCmdEnum.Clear:
                        commandResult = ExecuteSingleAppModePowerShellCmd("ClearAssignedAccess", string.Empty, string.Empty);
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Execution of single app mode failed.");
                commandResult = PowerShellCmdExecEnum.Failed;
            }

            return commandResult;
        }

        /// <summary>
        /// Executes the powershell single application mode command.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="appName">Name of the application</param>
        /// <param name="userSid">The user sid</param>
        /// <returns>
        /// Powershell command end status
        /// </returns>
        public PowerShellCmdExecEnum ExecuteSingleAppModePowerShellCmd(string commandType, string appName, string userSid)
        {
            logger.LogDebug("Executing Single App Mode Powershell Command. Command type: {commandType}, Application Name {appName}", commandType, appName);

            try
            {
                string powerShellPath = helper.PowershellExecutor86ExePath;

                string arguments = $"\"{SanitizeArgument(commandType)}\" \"{SanitizeArgument(appName)}\" \"{SanitizeArgument(userSid)}\"";
                var proc = helper.StartProcessHidden(powerShellPath, arguments, false);
                proc.WaitForExit(Timeout.Infinite);
                var exitcode = (PowerShellCmdExecEnum)proc.ExitCode;
                logger.LogDebug("Assigned Access Command: {arguments} Status {status} ", arguments, exitcode);
                return exitcode;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Process has been triggered successfully. Path execution fail.");
                return PowerShellCmdExecEnum.Failed;
            }
        }

        /// <summary>
        /// Installs the profile asynchronous.
        /// </summary>
        /// <param name="characteristic"> The characteristic </param>
        /// <param name="isLocalEnforcement"> The flag </param>
        /// <returns> The execution result </returns>
        public Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                SingleAppModeProfileEntity singleAppModeProfileEntity = (SingleAppModeProfileEntity)parserHelper.GetProfileEntity(characteristic);
                var ipcProfileEntity = new IpcEntity()
                {
                    IpcTypes = IpcTypes.InstallProfile,
                    RequestObject = singleAppModeProfileEntity
                };

                var result = InstallProfileFromEntity((SingleAppModeProfileEntity)ipcProfileEntity.RequestObject);

                if (result == null)
                {
                    return Task.FromResult(new ExecutionResult()
                    {
                        ExecutionStatus = ExecutionStatus.Failed,
                    });
                }

                logger.LogDebug("{result}", result.ToString());
                return Task.FromResult(result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Installation of single app mode failed.");
                return Task.FromResult(new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed
                });
            }
        }

        /// <summary>
        /// Installs the profile asynchronous.
        /// </summary>
        /// <param name="profileGroupId"> The profile group id.</param>
        /// <param name="isLocalEnforcement"> The flag</param>
        /// <returns> The execution result </returns>
        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                Dictionary<string, string> profileSettings = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);

                SingleAppModeProfileEntity singleAppModeProfileEntity = (SingleAppModeProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.singleappmode", profileSettings);
                var ipcProfileEntity = new IpcEntity()
                {
                    IpcTypes = IpcTypes.InstallProfile,
                    RequestObject = singleAppModeProfileEntity
                };

                var result = InstallProfileFromEntity((SingleAppModeProfileEntity)ipcProfileEntity.RequestObject);

                if (result == null)
                {
                    return new ExecutionResult()
                    {
                        ExecutionStatus = ExecutionStatus.Failed,
                    };
                }

                logger.LogDebug("Install profile result: {result}", result.ToString());
                return result;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Installation of single app mode failed.");
                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed
                };
            }
        }

        /// <summary>
        /// Uns the installation profile asynchronous.
        /// </summary>
        /// <param name="characteristic">The characteristic.</param>
        /// <returns> The execution result </returns>
        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            return Task.FromResult(
                new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Success,
                });
        }

        /// <summary>
        /// Uns the installation profile asynchronous.
        /// </summary>
        /// <param name="profileGroupId"> The profile group Id.</param>
        /// <returns> The execution result </returns>
        public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            try
            {
                Dictionary<string, string> profileSettings = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);

                SingleAppModeProfileEntity singleAppModeProfileEntity = (SingleAppModeProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.singleappmode", profileSettings);
                var ipcProfileEntity = new IpcEntity()
                {
                    IpcTypes = IpcTypes.UninstallProfile,
                    RequestObject = singleAppModeProfileEntity
                };

                var result = UninstallProfileUsersProcess(ipcProfileEntity);

                if (result != null)
                {
                    logger.LogDebug("Uninstall profile result: {result}", result.ToString());
                    return result;
                }

                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed
                };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Uninstallation of single app mode failed.");
                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed
                };
            }
        }

        /// <summary>
        /// Implementation of install profile for users process.
        /// </summary>
        /// <param name="ipcProfileEntity">Profile entity</param>
        /// <returns>
        /// Result from profile handler and the the operation status for ipc sucess or failure.
        /// </returns>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            try
            {
                var singleAppModeProfileEntity = JsonConvert.DeserializeObject<SingleAppModeProfileEntity>(ipcProfileEntity.RequestObject.ToString());
                return Task.FromResult(this.InstallProfileFromEntity(singleAppModeProfileEntity));
            }
            catch (Exception ex)
            {
                logger.LogError("{Exception}", ex);
                return Task.FromResult(new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed,
                });
            }
        }

        /// <summary>
        /// Implementation of uninstall profile for users process.
        /// </summary>
        /// <param name="ipcProfileEntity">Profile entity</param>
        /// <returns>
        /// Result from profile handler and the the operation status for ipc sucess or failure.
        /// </returns>
        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity)
        {
            try
            {
                var commandResult = this.ExecuteSingleAppModeCommand(SingleAppModeCmdEnum.Clear);

                if (commandResult == PowerShellCmdExecEnum.Success)
                {
                    this.ShowSingleAppModeNotification();
                }

                return new ExecutionResult()
                {
                    ExecutionStatus = commandResult == PowerShellCmdExecEnum.Failed ? ExecutionStatus.Failed : ExecutionStatus.Success
                };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Uninstallation of single app mode failed.");
                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed
                };
            }
        }

        /// <summary>
        /// Removes characters that would break out of a quoted process argument.
        /// </summary>
        /// <param name="value">The argument value.</param>
        /// <returns>The value safe to place between quotes.</returns>
        private static string SanitizeArgument(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : value.Replace("\"", string.Empty).TrimEnd('\\');
        }

        /// <summary>
        /// Gets the non admin account sid list
        /// </summary>
        /// <returns>List of non admin user sid list</returns>
        private List<string> GetNonAdminAccntSidList()
        {
            return this.helper.GetNonAdminAccountSidList();
        }

        /// <summary>
        /// Gets the user security identifier from registry.
        /// </summary>
        /// <returns>The user security identifier in string</returns>
        private string GetEoBoUserSecurityIdentifierFromRegistry()
        {
            try
            {
                logger.LogDebug("Getting EOBO User Security Identifier.");

                string eoboSidValue = this.registryHelper.GetValueFromRegistry("SoftWare\\Policies\\MicroSoft\\Windows\\CurrentVersion\\MDM",
                "MachineMDMEnrollmentUserSID");

                if (string.IsNullOrEmpty(eoboSidValue))
                {
                    return string.Empty;
                }

                return eoboSidValue;
            }
            catch (Exception ex)
            {
                logger.LogError("{Exception}", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Shows the notification that single app mode is now in effect.
        /// </summary>
        private void ShowSingleAppModeNotification()
        {
            try
            {
                logger.LogDebug("Showing Single App Mode Notification.");
                createProcessAsUserWrapper.ExecuteCommand("cmd.exe", this.helper.AgentBinaryNet462Path, "/C AW.Win32.ModernApp.exe \"SingleAppMode\"");
            }
            catch (Exception ex)
            {
                logger.LogError("{Exception}", ex);
            }
        }

        /// <summary>
        /// Install profile from converted entity
        /// </summary>
        /// <param name="singleAppModeProfileEntity">Converted profile Entity</param>
        /// <returns> Execution Result</returns>
        private ExecutionResult InstallProfileFromEntity(SingleAppModeProfileEntity singleAppModeProfileEntity)
        {
            logger.LogDebug("Installing Single App Mode Profile from Entity.");
            var commandResult = this.ExecuteSingleAppModeCommand(SingleAppModeCmdEnum.Set, singleAppModeProfileEntity.ApplicationName);

            if (commandResult == PowerShellCmdExecEnum.Success)
            {
                this.ShowSingleAppModeNotification();
            }

            return new ExecutionResult()
            {
                ExecutionStatus = commandResult == PowerShellCmdExecEnum.Failed ? ExecutionStatus.Failed : ExecutionStatus.Success,
            };
        }
    }
}
