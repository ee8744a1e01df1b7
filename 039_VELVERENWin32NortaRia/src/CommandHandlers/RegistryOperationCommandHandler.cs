/*
 * Applies a registry operation command carried as XML in the command payload and, when
 * installation succeeds, records it in three local stores. The payload is parsed and the
 * characteristic element is located. Its outer XML and uuid attribute go into a Characteristic
 * that the profile handler installs with non-local enforcement. On a successful install, the
 * active user SID is fetched and a profile record, a profile group and a group setting holding the
 * characteristic XML are saved concurrently. A missing characteristic element, a non-success
 * install or any exception all end in a plain Fail result.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class RegistryOperationCommandHandler : ICommandHandler
    {
        private readonly IProfileHandler registryOperationProfileHandler;

        private readonly IProfilexBusiness profilexBusiness;

        private readonly IProfileGroupBusiness profileGroupBusiness;

        private readonly IProfileGroupSettingBusiness profileGroupSettingBusiness;

        private readonly IUserMapBusiness userMapBusiness;

        private readonly ILogger<RegistryOperationCommandHandler> logger;

        public RegistryOperationCommandHandler(IProfileHandler profileHandler, IProfilexBusiness profilexBusiness, IProfileGroupBusiness profileGroupBusiness, IProfileGroupSettingBusiness profileGroupSettingBusiness, IUserMapBusiness userMapBusiness, ILogger<RegistryOperationCommandHandler> logger)
        {
            registryOperationProfileHandler = profileHandler;
            this.profilexBusiness = profilexBusiness;
            this.profileGroupBusiness = profileGroupBusiness;
            this.profileGroupSettingBusiness = profileGroupSettingBusiness;
            this.userMapBusiness = userMapBusiness;
            this.logger = logger;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                // A malformed or null payload throws here, and the catch below turns that into
                // Fail.
                var xmlDoc = XDocument.Parse(commandDetails.CommandPayload);
                // For example, <cmd><parms><characteristic uuid="a"/></parms></cmd> resolves
                // through the first chain, while a document whose root is <characteristic
                // uuid="a"/> resolves through the fallback; any other shape gives null.
                var provisioningNode = xmlDoc.Element("cmd")?.Element("parms")?.Element("characteristic") ?? xmlDoc?.Element("characteristic");
                if (provisioningNode == null)
                {
                    logger.LogError("Failed to parse {CommandType} Command", commandDetails.CommandType);
                    return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Fail };
                }

                // Moving to content positions the reader on the characteristic element itself, so
                // ReadOuterXmlAsync returns just that element, attributes and children included,
                // rather than the whole command document.
                var xmlReader = provisioningNode.CreateReader();

                xmlReader.MoveToContent();
                var payload = await xmlReader.ReadOuterXmlAsync().ConfigureAwait(false);
                // This is null when the attribute is absent. The same value is the install uuid,
                // the profile group Id and the setting's ProfileGroupId, which links those records
                // together.
                var uuid = provisioningNode.Attribute("uuid")?.Value;

                var characteristic = new Characteristic
                {
                    Payload = payload,
                    Type = "com.lanvaren.agent.registryoperation",
                    CompletePayLoad = commandDetails.CommandPayload,
                    Uuid = uuid,
                };

                // Only the status of this result is used. On a non-success status, execution falls
                // through to the final Fail, and any Logs the handler set are dropped.
                var executionResult = await registryOperationProfileHandler.InstallProfileAsync(characteristic, isLocalEnforcement: false).ConfigureAwait(false);

                if(executionResult.ExecutionStatus == ExecutionStatus.Success)
                {
                    var UserSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
                    // The stored Name and the group Type use the winrt registryoperation name,
                    // which differs from the agent type string given to the install handler.
                    var profilexModel = new ProfilexModel()
                    {
                        Name = "com.lanvaren.winrt.registryoperation",
                        UniqueId = provisioningNode.Attribute("uuid")?.Value,
                        Status = "Success",
                        UserId = "-1",
                        ProfileContext = "USER",
                        ProfileUuid = provisioningNode.Attribute("profile-uuid")?.Value,
                        Version = provisioningNode.Attribute("version")?.Value
                    };
                    profilexModel.SetUserSidIfUserContextProfileOrDefault(UserSid);
                    profilexModel.SetUserSidIfUserContextProfileOrDefault(UserSid);

                    // The three saves run concurrently. CompositeKey is read when the group model
                    // is built, after the SID was applied to the profile model. If any save
                    // throws, WhenAll rethrows into the catch and the command reports Fail, though
                    // other saves may already have completed.
                    await Task.WhenAll(
                        this.profilexBusiness.SaveProfilexBusinessAsync(profilexModel),
                        this.profileGroupBusiness.SaveProfileGroupBusinessAsync(new ProfileGroupModel()
                        {
                            Id = uuid,
                            Name = "RegistryOperation",
                            ProfileId = profilexModel.CompositeKey,
                            Type = "com.lanvaren.winrt.registryoperation",
                            ProfileExecutionContext = ProfileExecutionContext.User,
                            UserId = "-1"
                        }),
                        this.profileGroupSettingBusiness.SaveProfileGroupSettingsBusinessAsync(new ProfileGroupSettingModel()
                        {
                            Id = Guid.NewGuid().ToString(),
                            Name = "characteristic",
                            ProfileGroupId = uuid,
                            Value = payload
                        })).ConfigureAwait(false);
                    // Return a success Status
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Success };
                }
            }
            catch(Exception ex)
            {
                // The structured template logs the command type as a named property alongside the
                // exception.
                logger.LogError(ex, "Failed to Process {commandType} Command", commandDetails.CommandType);
            }

            // This is reached after a caught exception or a non-success install result.
            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Fail };
        }
    }
}
