using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.TargetedSystemUpdateAdapters
{
    /// <summary>
    ///     Adapter for targeted system updates.
    /// </summary>
    public class TargetedSystemUpdateAdapter : IResourceAdapter
    {
        private readonly ILogger<TargetedSystemUpdateAdapter> logger;
        private readonly IResolveActionExecutor actionExecutorResolver;

        /// <summary>
        ///     Constructor of TargetedSystemUpdateAdapter.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="actionExecutorResolver"></param>
        public TargetedSystemUpdateAdapter(
            ILogger<TargetedSystemUpdateAdapter> logger,
            IResolveActionExecutor actionExecutorResolver)
        {
            this.logger = logger;
            this.actionExecutorResolver = actionExecutorResolver;
        }

        /// <summary>
        ///     Executes to install/remove the targeted system updates that are dependent on the contained Action as part of the
        ///     ResourceAction.
        /// </summary>
        /// <param name="resourceActions">
        ///     Action to indicate whether the updates are to be installed/removed with the selection
        ///     criteria for the updates to be installed/removed.
        /// </param>
        /// <param name="deviceUuid">Device Uuid of the device for which the updates are to be installed/removed.</param>
        /// <param name="userUuid">User Uuid of the device for which the updates are to be installed/removed.</param>
        /// <param name="resourceMetadata">Metadata associated with the targeted system updates.</param>
        /// <returns></returns>
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions,
                                                                                   Guid deviceUuid,
                                                                                   Guid userUuid,
                                                                                   Dictionary<string, string> resourceMetadata)
        {
            var result = new List<ResourceActionResult>();
            var groupedResourceActions = resourceActions.GroupBy(r => r.Action)
                .Select(l => l.Select(x => x)).ToDictionary(x => x.First().Action);

            foreach (var resourceAction in groupedResourceActions)
            {
                try
                {
                    var resourceActionExecutor = this.actionExecutorResolver.GetResourceActionExecutor(ResourceType.TARGETED_SYSTEM_UPDATE, resourceAction.Key);
                    result.AddRange(
                        await resourceActionExecutor.ExecuteAsync(
                            resourceAction.Value.ToList().AsReadOnly(),
                            deviceUuid,
                            userUuid,
                            resourceMetadata).ConfigureAwait(false));
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "Error while executing the actions for the resources {@ResourceAction}.", resourceAction.Value);
                }
            }

            return result;
        }
    }
}
