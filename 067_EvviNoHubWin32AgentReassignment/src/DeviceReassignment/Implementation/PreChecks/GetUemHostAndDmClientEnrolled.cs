/*
 * Pre-reassignment check that gathers device facts into the shared context: domain-join status,
 * UEM server name, whether the agent runs as a virtual DM client, and the device UUID and UDID.
 * The values are collected one after another with no branching. Any exception stops the sequence,
 * is logged, and yields a failed result with an event message. Fields filled before the failing
 * call stay set in the context.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PreChecks
{
    #region Class: GetUemHostAndDmClientEnrolled

    internal class GetUemHostAndDmClientEnrolled : IPreReassignmentCheck
    {
        private readonly IHelper helper;
        private readonly IDomainAccountHelper domainAccountHelper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ILogger<GetUemHostAndDmClientEnrolled> logger;

        public GetUemHostAndDmClientEnrolled(
            IHelper helper,
            IUnifiedHandler unifiedHandler,
            ILogger<GetUemHostAndDmClientEnrolled> logger,
            IDomainAccountHelper domainAccountHelper)
        {
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(domainAccountHelper, nameof(domainAccountHelper));

            this.helper = helper;
            this.unifiedHandler = unifiedHandler;
            this.logger = logger;
            this.domainAccountHelper = domainAccountHelper;
        }

        public async Task<ReassignmentResult> RunAsync(ReassignmentContext context, CancellationToken token)
        {
            // EventData stays null on success; it is only created in the catch block.
            ReassignmentResult reassignmentPrecheckResult = new ReassignmentResult();
            try
            {
                token.ThrowIfCancellationRequested();

                context.IsDeviceDomainJoin = domainAccountHelper.IsDeviceDomainJoined();
                logger.LogDebug("Device domain join status: {IsDeviceDomainJoin}", context.IsDeviceDomainJoin);

                logger.LogDebug($"Executing {{{nameof(GetUemHostAndDmClientEnrolled)}}}", nameof(GetUemHostAndDmClientEnrolled));
                context.UemHostName = helper.GetServerName();
                AgentBehaviourType agentBehaviourType = await unifiedHandler.GetAgentBehaviourTypeAsync()
                    .ConfigureAwait(false);
                // True only for the EasDmClientVirtual behaviour type; every other type counts as
                // not enrolled.
                context.DmClientEnrolled = agentBehaviourType == AgentBehaviourType.EasDmClientVirtual;
                context.DeviceUuid = await unifiedHandler.FetchDeviceUuidAsync()
                    .ConfigureAwait(false);
                context.DeviceUdid = await unifiedHandler.FetchDeviceUdidAsync()
                    .ConfigureAwait(false);

                // Success only needs every lookup above to return without throwing; the returned
                // values are not checked for null or empty here.
                reassignmentPrecheckResult.IsSuccess = true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Failed to evaluate {{{nameof(GetUemHostAndDmClientEnrolled)}}} check.", nameof(GetUemHostAndDmClientEnrolled));
                reassignmentPrecheckResult.EventData = new ReassignmentPublishEventData() { EventMessageToPublish = $"Reassignment precheck failed to evaluate {nameof(GetUemHostAndDmClientEnrolled)} check." };
            }
            return reassignmentPrecheckResult;
        }
    }

    #endregion
}
