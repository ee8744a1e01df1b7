/*
 * Bulk-updates action statuses matching the request's criteria through the action provider, runs
 * follow-up processing on the results for the device state, then reports the count.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Mapper;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.Logging;
using EnsureThat;
using Microsoft.Extensions.Options;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public partial class ActionService : IActionService
    {
        public async Task<BulkResponse<ActionStatusModel>> UpdateActionsStatusV2ByCriteriaAsync(Guid tenantUuid, BulkActionStatusUpdateRequest request, DeviceStateEntity deviceState, CancellationToken cancellationToken)
        {
            // Only the device state is checked here, before the provider call.
            Ensure.That(deviceState).IsNotNull();
            // ToList enumerates the results once, so the same list is both processed and counted.
            var actionStatusUpdateResults = (await actionProvider.UpdateActionsStatusV2ByCriteriaAsync(tenantUuid, request, cancellationToken).ConfigureAwait(false)).ToList();

            await ProcessActionResultsPostActionStatusUpdateAsync(tenantUuid, deviceState, actionStatusUpdateResults, cancellationToken).ConfigureAwait(false);

            // Three returned results give a count of 3; no faults are reported.
            return new BulkResponse<ActionStatusModel>(actionStatusUpdateResults.Count, Array.Empty<BulkResponseFault<ActionStatusModel>>());
        }
    }
}
