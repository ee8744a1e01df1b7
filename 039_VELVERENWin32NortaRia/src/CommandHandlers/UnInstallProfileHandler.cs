/*
 * Uninstalls a profile identified by a uuid in an XML command payload, but only when the agent
 * behaviour is one of the two Windows 10 types handled in the switch. It looks up the profile for
 * the active user's SID, loads its profile groups, and asks the handler factory for a handler per
 * group type. Each handler's uninstall is called, and then the profile record is deleted. The
 * second overload builds a removal XML payload from a profile payload entity and routes it through
 * the same path, and the uuid is also written to the static ProfileHelper.ProfileUuid.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.NortaRia.Profiles;
using System.Xml.Linq;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Unified.Handlers;
using Core.Business;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class UnInstallProfileHandler : ICommandHandler
    {
        private readonly IParserHelper parserHelper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly IProfilexBusiness profilexBusiness;
        private readonly IProfileHandlerFactory profileHandlerFactory;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly ILogger<UnInstallProfileHandler> logger;

        public UnInstallProfileHandler(
            IParserHelper parserHelper,
            IUnifiedHandler unifiedHandler,
            IProfileGroupBusiness profileGroupBusiness,
            IProfilexBusiness profilexBusiness,
            IProfileHandlerFactory profileHandlerFactory,
            IUserMapBusiness userMapBusiness,
            ILogger<UnInstallProfileHandler> logger)
        {
            this.parserHelper = parserHelper;
            this.unifiedHandler = unifiedHandler;
            this.profileGroupBusiness = profileGroupBusiness;
            this.profilexBusiness = profilexBusiness;
            this.profileHandlerFactory = profileHandlerFactory;
            this.userMapBusiness = userMapBusiness;
            this.logger = logger;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                // Behaviour and the active user SID are fetched before the payload is parsed, so a
                // failure in either ends in the catch block even for a valid payload.
                var behaviour = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
                var currentUserSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
                // Behaviour values other than the two listed skip all work and still return
                // Completed.
                switch (behaviour)
                {
                    case AgentBehaviourType.Windows10WithOmaDmClient:
                    case AgentBehaviourType.Windows10WithoutOmaDm:
                        var uuidNode = XDocument.Parse(commandDetails.CommandPayload)
                            .Element("cmd")
                            ?.Element("parms")
                            ?.Element("profileUid");
                        // A payload without cmd/parms/profileUid, or without its value attribute,
                        // also returns Completed without uninstalling anything.
                        if (uuidNode?.Attribute("value") != null)
                        {
                            var profileUid = uuidNode.Attribute("value").Value;
                            // Set before the profile lookup, so it holds this uuid even when the
                            // lookup then finds no profile.
                            ProfileHelper.ProfileUuid = profileUid;
                            var profile = await profilexBusiness.SelectProfilexByUdidAsync(profileUid, currentUserSid)
                                .ConfigureAwait(false);
                            if (profile == null)
                            {
                                logger.LogError("No profile found with uuid: {profileUid}", profileUid);
                                // A missing profile or missing groups return a fresh
                                // ExecutionResult without setting ExecutionStatus, unlike the
                                // explicit Completed at the end.
                                return new ExecutionResult();
                            }

                            var profileGroups =
                                await profileGroupBusiness.SelectProfileGroupsAsync(profile.CompositeKey)
                                    .ConfigureAwait(false);
                            if (profileGroups == null || profileGroups.Length == 0)
                            {
                                logger.LogError("No Profile groups found with profile id: {profileUid}",
                                    profile.CompositeKey);
                                return new ExecutionResult();
                            }

                            // Groups are processed in array order, and an unknown type is only
                            // logged and skipped. An exception from a handler stops the loop
                            // before the profile record is deleted.
                            foreach (var profileGroup in profileGroups)
                            {
                                var characteristic = new Characteristic { Type = profileGroup.Type };
                                var handler = profileHandlerFactory.CreateObject(characteristic);
                                if (handler != null)
                                {
                                    logger.LogDebug("UnInstallProfileHandler: Uninstalling profile of type {profileType} with handler of type {handlerType}.", profileGroup.Type, handler.GetType().Name);
                                    await handler.UnInstallProfileAsync(profileGroup.Id).ConfigureAwait(false);
                                }
                                else
                                {
                                    logger.LogWarning(
                                        "No Handler available for profile group type: {profileType}, id: {profileUid}",
                                        profileGroup.Type, profileGroup.Id);
                                }
                            }

                            // Runs only after every group has been visited, including skipped
                            // types, so the record is removed even when some groups had no
                            // handler.
                            await profilexBusiness.DeleteProfilexByUdidAsync(profileUid, currentUserSid, true)
                                .ConfigureAwait(false);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return new ExecutionResult();
            }

            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
        }

        /// <summary>
        /// Converts the profile payload to removal XML through the parser helper and reuses the
        /// command path. The built entity carries only the payload, which is all the main overload
        /// reads.
        /// </summary>
        public Task<ExecutionResult> ProcessCommandAsync(ProfilePayloadEntity profilePayload)
        {
            var payload = parserHelper.GetRemoveProvisioningXml(profilePayload);

            var commandInfo = new ProcessCommandEntity { CommandPayload = payload };

            return ProcessCommandAsync(commandInfo);
        }
    }
}
