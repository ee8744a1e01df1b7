/*
 * Handles device actions in three ways. A single action request is checked, then sent down the
 * bulk processing path as a one-item list. A bulk delete loads every action for one user, device
 * and tenant, then matches each requested resource against them in memory by resource uuid,
 * version (compared through VersionHelper for the action's resource type) and, when given, target;
 * it hands all matches to DeleteActionsAndOverridesAsync in one call and reports the entries that
 * matched nothing. A lookup by target loads actions through actionProvider, keeps those whose
 * target equals the given one, and rewrites each version in standard format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Services;
using EnsureThat;
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
#pragma warning disable

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    /// <summary>
    /// Service class to query data and process actions
    /// </summary>
    public partial class ActionService : IActionService
    {
        /// <summary>
        /// Processes a single action request
        /// </summary>
        public async Task<List<ActionModel>> ProcessActionsAsync(ActionRequest actionRequest, double reprocessActionTimeInterval, CancellationToken cancellationToken)
        {
            // These checks run before the request is wrapped, so a null request, a null device
            // state or a default tenant uuid fails here rather than inside the bulk path.
            Ensure.That(actionRequest, nameof(actionRequest)).IsNotNull();
            Ensure.That(actionRequest.DeviceState, nameof(actionRequest.DeviceState)).IsNotNull();
            Ensure.That(actionRequest.DeviceState.TenantUuid, nameof(actionRequest.DeviceState.TenantUuid)).IsNotDefault();

            // The result is whatever the bulk path returns for the one-item list.
            return await ProcessActionsBulkAsync(new List<ActionRequest> { actionRequest }, reprocessActionTimeInterval, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes Actions and Overrides Bulk
        /// </summary>
        public async Task<BulkResponse<ResourceActionOrOverrideDelete>> DeleteActionsAsync(ResourceActionOrOverrideDeleteRequest deleteRequest, bool deleteOnetimeOverrides, DeviceStateEntity deviceStateEntity, CancellationToken cancellationToken)
        {
            Ensure.That(deleteRequest, nameof(deleteRequest)).IsNotNull();

            var userUuid = deleteRequest.UserUuid;
            var deviceUuid = deleteRequest.DeviceUuid;
            var tenantUuid = deleteRequest.TenantUuid;
            // All three ids must be non-default, because they scope the action load below.
            Ensure.That(userUuid, "userUuid").IsNotDefault();
            Ensure.That(deviceUuid, "deviceUuid").IsNotDefault();
            Ensure.That(tenantUuid, "deleteRequestTenantUuid").IsNotDefault();

            // Actions are loaded once, and all matching below runs against this in-memory list.
            List<ActionModel> actions = (await GetAllActionsAsync(userUuid, deviceUuid, tenantUuid, cancellationToken).ConfigureAwait(false)).ToList();

            List<ActionModel> finalModelToDeleted = new List<ActionModel>();
            List<BulkResponseFault<ResourceActionOrOverrideDelete>> failures = new List<BulkResponseFault<ResourceActionOrOverrideDelete>>();
            int count = 0;
            // A null or empty resource list means every loaded action is deleted. The count is
            // then the number of distinct resource uuids: three actions spread over two resources
            // give a count of 2.
            if (deleteRequest.Resources == null || deleteRequest.Resources.Count == 0)
            {
                finalModelToDeleted.AddRange(actions);
                count = finalModelToDeleted.Select(a => a.ResourceUuid).Distinct().Count();
            }
            else
            {
                // With explicit resources, the count is the number of requested entries, including
                // those that end up as faults.
                count = deleteRequest.Resources.Count;
                foreach (var resAction in deleteRequest.Resources)
                {
                    // A blank target matches on uuid and version only. A null version on either
                    // side compares as an empty string. A non-blank target must also match,
                    // ignoring case.
                    IEnumerable<ActionModel> actionsTodelete = string.IsNullOrWhiteSpace(resAction.Target)
                        ? actions.Where(x => x.ResourceUuid == resAction.ResourceUuid
                                             && VersionHelper.Equals(x.Version ?? string.Empty, resAction.Version ?? string.Empty, true, x.ResourceType))
                        : actions.Where(x => x.ResourceUuid == resAction.ResourceUuid
                                             && VersionHelper.Equals(x.Version ?? string.Empty, resAction.Version ?? string.Empty, true, x.ResourceType)
                                             && string.Equals(x.Target, resAction.Target, StringComparison.OrdinalIgnoreCase));
                    if (actionsTodelete.Any())
                    {
                        finalModelToDeleted.AddRange(actionsTodelete);
                    }
                    else
                    {
                        // An entry that matches no action becomes a fault rather than an
                        // exception, so the remaining entries are still processed.
                        failures.Add(new BulkResponseFault<ResourceActionOrOverrideDelete>(resAction, "Resource uuid or version or target provided is not valid."));
                    }
                }
            }

            // The delete call runs even when no action matched, and it receives the original
            // request and the one-time override flag along with the matches.
            await DeleteActionsAndOverridesAsync(finalModelToDeleted, deleteRequest, deleteOnetimeOverrides, deviceStateEntity, cancellationToken).ConfigureAwait(false);
            // The response pairs the count with the unmatched entries.
            return new BulkResponse<ResourceActionOrOverrideDelete>(count, failures);
        }

        /// <summary>
        /// GetActionStatusByTarget
        /// </summary>
        public async Task<List<ActionModel>> GetActionsAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, IEnumerable<ActionStatus> statuses, CancellationToken cancellationToken, string target = null)
        {
            Ensure.That(deviceUuid, nameof(deviceUuid)).IsNotDefault();
            Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();
            Ensure.That(userUuid, nameof(userUuid)).IsNotDefault();

            // The single filter scopes the load to this user, device and tenant. The target is
            // then compared with ==, so unlike the delete path the comparison is case-sensitive.
            var targetActions = (await actionProvider.LoadAllActionsAsync(new List<QueryFilterAttributeModel>
            {
                new QueryFilterAttributeModel()
                {
                    UserUuid = userUuid,
                    DeviceUuid = deviceUuid,
                    TenantUuid = tenantUuid
                }
            }, cancellationToken).ConfigureAwait(false)).Where(action => target == action.Target
                && (statuses == null || !statuses.Any() || statuses.Contains(action.Status)))
                .ToList();

            foreach (var action in targetActions)
            {
                // Versions are rewritten in place on the loaded models, using each action's
                // resource type to pick the standard format.
                action.Version = VersionHelper.GetVersionInStandardFormat(action.Version, action.ResourceType);
            }

            return targetActions;
        }
    }
}
