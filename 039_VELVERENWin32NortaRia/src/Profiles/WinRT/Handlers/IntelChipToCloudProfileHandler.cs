/*
 * Installs and removes a chip-to-cloud management profile by driving a client wrapper from a
 * factory and a client helper. An install from a server characteristic is refused when a group of
 * this profile type is already stored. Otherwise the payload is parsed into an
 * IntelCloudProfileEntity and client discovery runs; the device must report Amt enabled with
 * standard or full manageability. The device is then provisioned with the payload's credentials
 * and, on success, the helper's modules run, followed by a getinfo module. Discovery, getinfo and
 * deactivation each branch on process bitness: a 64-bit process calls the helper in-process, while
 * a 32-bit one has the helper run a named module process. Both uninstall overloads run
 * deactivation and then unprovision, whatever profile they are given.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.IntelCloudIntegration;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    public partial class IntelChipToCloudProfileHandler : Agent.Entity.Profiles.IProfileHandler
    {
        private readonly IParserHelper parserHelper;
        /// <summary>
        /// Each install or uninstall asks the factory for a new wrapper; no wrapper is kept between
        /// calls.
        /// </summary>
        private readonly IIntelClientWrapperFactory intelClientWrapperFactory;
        private readonly ILogger<IntelChipToCloudProfileHandler> logger;
        /// <summary>
        /// Used only to find out whether any profile group of this handler's type is already
        /// stored.
        /// </summary>
        private readonly IProfileGroupBusiness profileGroupBusiness;
        /// <summary>
        /// Read only in 32-bit processes, where the discovery result comes back through a stored
        /// agent setting instead of a return value.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IHelper helper;
        /// <summary>
        /// Supplies discovery JSON, prepares module parameters, and runs modules either in-process
        /// or as a separate module process by name.
        /// </summary>
        private readonly IIntelClientHelper intelClientHelper;

        public IntelChipToCloudProfileHandler(
            IParserHelper parserHelper,
            IIntelClientWrapperFactory intelClientWrapperFactory,
            ILogger<IntelChipToCloudProfileHandler> logger,
            IProfileGroupBusiness profileGroupBusiness,
            IAgentSettingBusiness agentSettingBusiness,
            IHelper helper,
            IIntelClientHelper intelClientHelper)
        {
            Enforce.NotNull(parserHelper, nameof(parserHelper));
            Enforce.NotNull(intelClientWrapperFactory, nameof(intelClientWrapperFactory));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(logger, nameof(profileGroupBusiness));
            Enforce.NotNull(logger, nameof(agentSettingBusiness));
            this.parserHelper = parserHelper;
            this.intelClientWrapperFactory = intelClientWrapperFactory;
            this.logger = logger;
            this.profileGroupBusiness = profileGroupBusiness;
            this.agentSettingBusiness = agentSettingBusiness;
            this.helper = helper;
            this.intelClientHelper = intelClientHelper;
        }

        /// <summary>
        /// Returns Failed when a group of this type is already stored, so a payload that arrives
        /// while one exists is not provisioned again. Any exception from the lookup, the parse, the
        /// cast or the install is logged and also becomes Failed.
        /// </summary>
        public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                if (await CheckIfProfileExistInDatabaseAsync().ConfigureAwait(false))
                {
                    logger.LogDebug("Intel Chip to cloud profile already exists in the database.");
                    return new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.Failed
                    };
                }

                // If the parser returns another entity type, the cast throws and the catch below
                // reports Failed.
                var intelCloudProfileEntity = (IntelCloudProfileEntity)parserHelper.GetProfileEntity(characteristic);
                return await InstallProfileFromEntityAsync(intelCloudProfileEntity).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to install intel chip to cloud profile");
                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed
                };
            }
        }

        /// <summary>
        /// The characteristic is not read: the uninstall acts on the device's current provisioning,
        /// not on the payload.
        /// </summary>
        public async Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            return await UninstallProfileAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// This overload installs nothing. It reports Succeeded when at least one group of the type
        /// is stored and Failed otherwise. Unlike the characteristic overload, it does not catch
        /// exceptions from the lookup.
        /// </summary>
        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            // Provisioning needs the credentials of the server payload; a stored group was provisioned when it came.
            return new ExecutionResult
            {
                ExecutionStatus = await CheckIfProfileExistInDatabaseAsync().ConfigureAwait(false) ? ExecutionStatus.Succeeded : ExecutionStatus.Failed
            };
        }

        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

        /// <summary>
        /// This is the same uninstall as the characteristic overload, and profileGroupId is not
        /// used.
        /// </summary>
        public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            return await UninstallProfileAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Requires an Amt section, AMTEnabled, and at least one of the two manageability flags.
        /// For example, AMTEnabled true with Std false and Full true passes, while AMTEnabled false
        /// fails whatever the flags are. A null response gives false through the null-conditional
        /// access.
        /// </summary>
        private static bool MeetsManageabilityRequirements(DiscoveryResponse discoveryResponse)
        {
            return discoveryResponse?.Amt != null && discoveryResponse.Amt.AMTEnabled &&
                   (discoveryResponse.Amt.StdManageability || discoveryResponse.Amt.FullManageability);
        }

        private async Task<ExecutionResult> InstallProfileFromEntityAsync(IntelCloudProfileEntity entity)
        {
            logger.LogDebug("Installing Intel Chip to Cloud profile from Entity.");
            // Only identifiers are logged; the password is not among the logged values.
            logger.LogDebug("Intel Payload: ClientId:{ClientId}, UserName:{UserName}, DeviceId:{DeviceId}",
                entity.ClientId,
                entity.UserName,
                entity.DeviceId);

            // The wrapper is created before discovery so that the same instance reaches
            // ProvisionIntelClientAsync.
            IIntelClientWrapper intelClientWrapper = intelClientWrapperFactory.CreateIntelClientWrapper();

            string clientDiscoveryJson = await GetClientDiscoveryJsonAsync().ConfigureAwait(false);

            DiscoveryResponse discoveryResult = DeserializeDiscoveryResponse(clientDiscoveryJson);

            // A null result means discovery gave no text or JSON that could not be parsed. That
            // case and failing Amt flags both return Failed before any provisioning call is made.
            if (discoveryResult == null || !MeetsManageabilityRequirements(discoveryResult))
            {
                logger.LogError("Intel Client Discovery failed: AMT is not enabled or manageability requirements (Standard or Full Manageability) are not met.");
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Failed
                };
            }
            
            // The follow-up modules run only when provisioning returns true, and their outcomes
            // are not checked. A successful provisioning therefore reports Succeeded even if a
            // module run goes wrong without throwing.
            if (await ProvisionIntelClientAsync(entity, intelClientWrapper).ConfigureAwait(false))
            {
                await intelClientHelper.ExecuteModulesAsync().ConfigureAwait(false);

                await ExecuteIntelGetInfoModuleAsync().ConfigureAwait(false);

                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Succeeded
                };
            }
         
            return new ExecutionResult()
            {
                ExecutionStatus = ExecutionStatus.Failed
            };
        }

        /// <summary>
        /// A 64-bit process gets the JSON straight from the helper. A 32-bit process awaits the
        /// IntelDiscoveryCheck module process and then reads the IntelClientDiscoveryResult agent
        /// setting. If that setting is missing, the result is null, and the install then fails at
        /// the discovery check.
        /// </summary>
        private async Task<string> GetClientDiscoveryJsonAsync()
        {
            if (helper.Is64BitProcess())
            {
                return await intelClientHelper.GetClientDiscoveryJsonAsync().ConfigureAwait(false);
            }

            logger.LogDebug("Executing Intel discovery check module in x32 processor");
            await intelClientHelper.ExecuteIntelModulesProcessAsync(
                "IntelDiscoveryCheck").ConfigureAwait(false);
            
            var agentSettings = await agentSettingBusiness
                .GetSettingsAsync("IntelClientDiscoveryResult").ConfigureAwait(false);
            return agentSettings?.Value;
        }

        /// <summary>
        /// Null or empty input and any deserialization exception all return null, so the caller
        /// needs only one null check; malformed JSON is logged, not rethrown. Default serializer
        /// options apply, so JSON property names have to match DiscoveryResponse's member names.
        /// </summary>
        private DiscoveryResponse DeserializeDiscoveryResponse(string clientDiscoveryJson)
        {
            if (string.IsNullOrEmpty(clientDiscoveryJson))
            {
                logger.LogDebug("Intel Client Discovery JSON is null.");
                return null;
            }

            try
            {
                return JsonSerializer.Deserialize<DiscoveryResponse>(clientDiscoveryJson);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to deserialize Intel Client Discovery JSON.");
                return null;
            }
        }

        private async Task<bool> ProvisionIntelClientAsync(
            IntelCloudProfileEntity entity, IIntelClientWrapper intelClientWrapper)
        {
            // Each payload field is copied one-to-one, except that IntelCloudUrl becomes ApiUrl.
            var intelProvisioningParameters = new IntelProvisioningParameters()
            {
                ClientId = entity.ClientId,
                UserName = entity.UserName,
                Password = entity.Password,
                DeviceId = entity.DeviceId,
                ApiUrl = entity.IntelCloudUrl,
            };

            bool provisioningResult = await intelClientWrapper.ProvisionAsync(intelProvisioningParameters)
                .ConfigureAwait(false);
            // The logged boolean is the only outcome of provisioning; no error detail is passed
            // back to the caller.
            logger.LogDebug("Install Intel C2C Profile Result:{Result}", provisioningResult);
            
            return provisioningResult;
        }

        /// <summary>
        /// The getinfo outcome is only logged, so neither branch can change the install status.
        /// </summary>
        private async Task ExecuteIntelGetInfoModuleAsync()
        {
            if (helper.Is64BitProcess())
            {
                logger.LogDebug("Executing intel get info module in x64 processor");
                // On 64-bit, the command value is turned into helper execution parameters before
                // the in-process run.
                var intelModulesToRun = new IntelModuleExecutionParameters() { CommandValue = "getinfo" };
                var executeParameters = intelClientHelper.PrepareExecutionParameters(intelModulesToRun);
                IntelExecutionResult getInfoResult = 
                    await intelClientHelper.ExecuteIntelModulesAsync(executeParameters)
                    .ConfigureAwait(false);
                logger.LogDebug("Executing intel get info module Result:{ExecutionResult}", getInfoResult.Result);
            }
            else
            {
                logger.LogDebug("Executing intel get info module in x32 processor");
                // On 32-bit, the module is started by its name instead.
                await intelClientHelper.ExecuteIntelModulesProcessAsync(
                    "IntelClientInfo").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Deactivation runs before unprovisioning, and its outcome is only logged. The returned
        /// status comes solely from UnprovisionAsync, so true maps to Succeeded and false to
        /// Failed.
        /// </summary>
        private async Task<ExecutionResult> UninstallProfileAsync()
        {
            logger.LogDebug("Uninstalling Intel Chip to Cloud profile.");

            IIntelClientWrapper intelClientWrapper = intelClientWrapperFactory.CreateIntelClientWrapper();
            var intelModulesToRun = new IntelModuleExecutionParameters() { CommandValue = "deactivate" };
            var executeParameters = intelClientHelper.PrepareExecutionParameters(intelModulesToRun);
            await ExecuteDeactivationModuleAsync(executeParameters).ConfigureAwait(false);

            bool unprovisionResult = await intelClientWrapper.UnprovisionAsync().ConfigureAwait(false);
            logger.LogDebug("Unprovisioning result: {Result}", unprovisionResult);

            return unprovisionResult
                ? new ExecutionResult { ExecutionStatus = ExecutionStatus.Succeeded }
                : new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
        }

        /// <summary>
        /// A 64-bit process runs the prepared parameters in-process and logs the result, including
        /// a null result as an error. A 32-bit process awaits the DeactivationIntelModule process
        /// by name.
        /// </summary>
        private async Task ExecuteDeactivationModuleAsync(Intel.Ccs.Client.Modules.ExecuteParameters executeParameters)
        {
            if (helper.Is64BitProcess())
            {
                logger.LogDebug("Executing intel deactivate module in x64 processor");
                IntelExecutionResult getDeactivateResult =
                    await intelClientHelper.ExecuteIntelModulesAsync(executeParameters)
                        .ConfigureAwait(false);

                if (getDeactivateResult != null)
                {
                    logger.LogDebug("Deactivation module execution result: {ExecutionResult}",
                        getDeactivateResult.Result);
                }
                else
                {
                    logger.LogError("Deactivation module execution returned a null execution result.");
                }

                return;
            }

            logger.LogDebug("Executing intel deactivate module in x32 processor");
            await intelClientHelper.ExecuteIntelModulesProcessAsync(
                "DeactivationIntelModule").ConfigureAwait(false);
        }

        /// <summary>
        /// Any stored group of the type counts, and a null or empty array means none. For example,
        /// one stored group gives true. That blocks a characteristic install and makes the group-id
        /// install report Succeeded.
        /// </summary>
        private async Task<bool> CheckIfProfileExistInDatabaseAsync()
        {
            logger.LogDebug("Checking if Intel Chip to cloud profile exist in database.");
            var profileGroups = await profileGroupBusiness
                .SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.intelcloud").ConfigureAwait(false);
            return profileGroups != null && profileGroups.Length > 0;
        }
    }
}
