/*
 * Queues OS updates for approval and reports one result per requested action. Each action is
 * wrapped in a result. Actions that carry an UpdateIdentifier property become approval requests,
 * and the rest are marked failed at once. The requests go to the approval handler in a single
 * call. Each returned item is matched back to a result by ResourceUuid. Only the
 * OsUpdateQueueForApproval status counts as success.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.OsUpdate;
using EvviNo.Hub.DeviceManagementResources.Updates;
using EvviNo.Hub.DeviceManagementResources.Updates.Entities;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.OsUpdateAdapter
{
    public class OsUpdateApprovalExecutor: IResourceActionExecutor
    {
        #region --- Constants ---
        /// <summary>
        /// The name of the action property that holds the update's identifier.
        /// </summary>
        private const string UPDATEIDENTIFIER = "UpdateIdentifier";
        #endregion --- Constants ---

        #region --- Member Variables ---
        private readonly ILogger<OsUpdateApprovalExecutor> logger;
        private readonly IOsUpdateApprovalHandler osUpdateApprovalHandler;
        #endregion --- Member Variables ---

        public OsUpdateApprovalExecutor(IOsUpdateApprovalHandler approveOsUpdateHandler, ILogger<OsUpdateApprovalExecutor> logger)
        { 
           osUpdateApprovalHandler = approveOsUpdateHandler;
            this.logger = logger;
        }
        
        #region --- IResourceActionExecutor ---
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(
            IReadOnlyCollection<ResourceAction> resourceActions, 
            Guid deviceUuid, 
            Guid userUuid,
            Dictionary<string, string> resourceMetadata)
        {
            // An empty batch returns an empty list and never calls the approval handler.
            if (resourceActions.Count == 0)
            {
                logger.LogError("These are no Os Updates to be Approved. Empty Resource Actions.");
                return new List<ResourceActionResult>();
            }

            List<OsUpdateApprovalRequest> osUpdateApprovalRequests = new List<OsUpdateApprovalRequest>();
            // One result per action, in the same order. Each result keeps its initial state until
            // the steps below update it.
            List<ResourceActionResult> resourceActionResults = resourceActions
                .Select(x => new ResourceActionResult() { ResourceAction = x }).ToList();

            resourceActionResults
               .Select(resourceActionResult => resourceActionResult.ResourceAction)
               .ToList()
               .ForEach(action =>
               {
                   if (action.Properties.TryGetValue(UPDATEIDENTIFIER, out var updateIdentifier))
                   {
                       osUpdateApprovalRequests.Add(new OsUpdateApprovalRequest
                       {
                           Uuid = action.ResourceUuid,
                           UpdateIdentifier = updateIdentifier
                       });
                   }
                   else
                   {
                       // The action came from resourceActionResults, so First always finds the
                       // result that wraps it.
                       var failedResult = resourceActionResults.First(r => r.ResourceAction == action);
                       failedResult.IsSuccessful = false;
                       failedResult.ActionStatus = ResourceActionStatus.FAILED;
                       failedResult.ErrorMessage = $"Missing {UPDATEIDENTIFIER} property.";
                   }
               });

            // All requests go out in one call. The list is empty when every action lacked the
            // identifier.
            var osUpdateApprovalResults = await osUpdateApprovalHandler
                .ApproveOsUpdateAsync(osUpdateApprovalRequests)
                .ConfigureAwait(false);

            osUpdateApprovalResults.ToList().ForEach(x =>
            {
                // Matches on ResourceUuid. If two actions share a UUID, only the first matching
                // result is updated.
                var targetUpdate = resourceActionResults.FirstOrDefault(a => a.ResourceAction.ResourceUuid == x.Uuid);

                // A returned item with no matching action is only logged and changes nothing.
                if (targetUpdate == null)
                {
                    logger.LogDebug("Result from OSUpdate Approval {UpdateIdentifier} is {Status}", x.UpdateIdentifier, x.Status);
                    return;
                }

                if (x.Status == OsUpdateApprovalValidationStatusCode.OsUpdateQueueForApproval)
                {
                    targetUpdate.IsSuccessful = true;
                    targetUpdate.ActionStatus = ResourceActionStatus.SUCCESS;
                }
                else
                {
                    targetUpdate.IsSuccessful = false;
                    targetUpdate.ActionStatus = ResourceActionStatus.FAILED;
                    // If Description is null or whitespace, the status enum name is used as the
                    // message instead.
                    targetUpdate.ErrorMessage = String.IsNullOrWhiteSpace(x.Description) ? x.Status.ToString() : x.Description;
                }

                logger.LogDebug("Result from queuing Osupdate Approval {UpdateIdentifier} is {Status}", x.UpdateIdentifier, x.Status);
            });

            // Actions the handler returned nothing for keep their initial state, or the failure
            // set for a missing identifier.
            return resourceActionResults;
        }
        #endregion --- IResourceActionExecutor ---
    }
}
