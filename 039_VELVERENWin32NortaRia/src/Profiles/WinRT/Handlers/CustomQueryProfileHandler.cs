/*
 * Installs custom-query profiles by running the profile's PowerShell command definition and, if it
 * succeeds, storing the query details for the active console user. The three install entry points
 * take a profile group id, a parsed characteristic, or an IPC request from the user process. Each
 * turns its input into a CustomQueryEntity and calls InstallProfileFromEntityAsync, and any
 * exception it catches becomes a Failed result. When the service meets a per-user query, it
 * forwards the entity over IPC so the user process runs it through InstallProfileUsersProcessAsync
 * with userContext set. Only the service-side call saves the query, and uninstalling does nothing.
 */
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Powershell;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    public class CustomQueryProfileHandler : IProfileHandler
    {
        private readonly IIpcHelper ipcHelper;
        /// <summary>
        /// Stores the query details after a successful service-side install; the user-process path
        /// never reaches it.
        /// </summary>
        private readonly ICustomQueryProvider customQueryProvider;
        private readonly IPowershellExecutionHelper powershellExecutionHelper;
        private readonly IParserHelper parserHelper;
        private readonly IProfileHelper profileHelper;
        private readonly ILogger<CustomQueryProfileHandler> logger;
        /// <summary>
        /// Supplies the SID of the active console user that the saved query is stored under.
        /// </summary>
        private readonly IUserMapProvider userMapProvider;

        public CustomQueryProfileHandler(IPowershellExecutionHelper powershellExecutionHelper, IIpcHelper ipcHelper, ICustomQueryProvider customQueryProvider, IParserHelper parserHelper, IProfileHelper profileHelper, ILogger<CustomQueryProfileHandler> logger, IUserMapProvider userMapProvider)
        {
            this.powershellExecutionHelper = powershellExecutionHelper;
            this.ipcHelper = ipcHelper;
            this.customQueryProvider = customQueryProvider;
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.logger = logger;
            this.userMapProvider = userMapProvider;
        }

        /// <inheritdoc />
        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                // Settings are loaded by group id and parsed with the custom-query payload type
                // string. If the parser returns another entity type, the cast throws and the catch
                // turns that into a Failed result.
                var characteristicSettings = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                var customQueryEntity = (CustomQueryEntity)parserHelper.ParseProfileEntity("com.lanvaren.windowsdesktop.customquery", characteristicSettings);
                return await InstallProfileFromEntityAsync(customQueryEntity).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to install Custom profile");
            }

            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failed };
        }

        /// <inheritdoc />
        public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                var customQueryEntity = (CustomQueryEntity)parserHelper.GetProfileEntity(characteristic);
                return await InstallProfileFromEntityAsync(customQueryEntity).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to install Custom Profile");
            }

            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failed };
        }

        /// <inheritdoc />
        public async Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            try
            {
                // The request object holds the entity the service sent, as JSON text. Passing
                // userContext true makes the command run in this process and stops it being
                // forwarded or saved again.
                var profileEntity = JsonConvert.DeserializeObject<CustomQueryEntity>(ipcProfileEntity.RequestObject.ToString());
                return await InstallProfileFromEntityAsync(profileEntity, true).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to install the profile in user context.");
            }

            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failed };
        }

        /// <summary>
        /// None of the three uninstall members does any work; each returns Success at once.
        /// </summary>
        public Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId) => Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Success });

        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic) => Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Success });

        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity) => new ExecutionResult { ExecutionStatus = ExecutionStatus.Success };

        private async Task<ExecutionResult> InstallProfileFromEntityAsync(CustomQueryEntity customQueryEntity, bool userContext = false)
        {
            // Starts as Failed so that an execution context matching neither branch, or an IPC
            // reply without a response, yields Failed and skips the save step.
            var profileExecutionResult = new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failed };

            // The command runs here when the context is UserLoggedInAndSystem, or when a per-user
            // context arrives in the user process. Both cases pass UserLoggedInAndSystem to the
            // PowerShell helper, and only the helper's ExecutionStatus is kept.
            if (customQueryEntity.ExecutionContext == ExecutionContext.UserLoggedInAndSystem || ((customQueryEntity.ExecutionContext == ExecutionContext.PerUserLoggedInOnly || customQueryEntity.ExecutionContext == ExecutionContext.PerUserAnyLoginStatus) && userContext))
            {
                var executionResult = await powershellExecutionHelper.ExecutePowershellCommandAsync(customQueryEntity.CommandDefinition, customQueryEntity.Timeout, customQueryEntity.ExecutionArchitecture, ExecutionContext.UserLoggedInAndSystem).ConfigureAwait(false);

                profileExecutionResult.ExecutionStatus = executionResult.ExecutionStatus;
            }
            else if (customQueryEntity.ExecutionContext == ExecutionContext.PerUserAnyLoginStatus || customQueryEntity.ExecutionContext == ExecutionContext.PerUserLoggedInOnly)
            {
                if (!userContext)
                {
                    // In the service, per-user queries are handed to the user process. RunAsAdmin
                    // is true for PerUserAnyLoginStatus and false for PerUserLoggedInOnly.
                    var ipcEntity = new IpcEntity
                    {
                        IpcTypes = IpcTypes.SyncDeviceSensorProfiles,
                        RequestObject = customQueryEntity,
                        RunAsAdmin = customQueryEntity.ExecutionContext != ExecutionContext.PerUserLoggedInOnly
                    };

                    var response = await ipcHelper.DelegateToIpcAsync(ipcEntity).ConfigureAwait(false);
                    // A null reply or a null Response leaves the status Failed. Otherwise only
                    // ExecutionStatus is read from the ExecutionResult serialized in the reply.
                    if (response?.Response != null)
                    {
                        profileExecutionResult.ExecutionStatus = JsonConvert.DeserializeObject<ExecutionResult>(response.Response.ToString()).ExecutionStatus;
                    }

                    logger.LogDebug("{Result}", profileExecutionResult.ToString());
                }
            }

            // Saving happens only in the service and only on Success. For example, a
            // UserLoggedInAndSystem query whose command fails is not stored, and neither is any
            // result computed inside the user process.
            if (!userContext && profileExecutionResult.ExecutionStatus == ExecutionStatus.Success)
            {
                // Copies the entity field by field; a property added to the entity is not
                // persisted unless it is also mapped here.
                var customQueryModel = new CustomQueryDetailModel()
                {
                    Uuid = customQueryEntity.Uuid,
                    QueryType = customQueryEntity.QueryType,
                    AttributeGroup = customQueryEntity.AttributeGroup,
                    CommandDefinition = customQueryEntity.CommandDefinition,
                    SubscribedEvents = customQueryEntity.SubscribedEvents,
                    SampleTrigger = customQueryEntity.SampleTrigger,
                    IncludeInSmartGroups = customQueryEntity.IncludeInSmartGroups,
                    ExecutionContext = customQueryEntity.ExecutionContext,
                    MaxLength = customQueryEntity.MaxLength,
                    Timeout = customQueryEntity.Timeout,
                    UseAsLookupValue = customQueryEntity.UseAsLookupValue,
                    ValueDataType = customQueryEntity.ValueDataType,
                    Category = customQueryEntity.Category,
                    ExecutionArchitecture = customQueryEntity.ExecutionArchitecture
                };

                //Getting active console user.
                var userSid = await userMapProvider.GetActiveUserSidAsync().ConfigureAwait(false);
                await customQueryProvider.SaveCustomQueryAsync(customQueryModel, userSid).ConfigureAwait(false);
            }

            return profileExecutionResult;
        }
    }
}
