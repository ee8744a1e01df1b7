/*
 * Filters profile resource actions and dispatches them to per-action executors. Actions that come
 * from a one-time override aimed at the native target, and are not marked as local overrides, are
 * dropped. The remaining actions are grouped by Action, and each group goes to the executor
 * resolved for PROFILES and that action. Results from all groups are merged into one list, and a
 * group whose executor throws is logged and contributes nothing.
 */
namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ProfileAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory;

    public class ProfileAdapter : IResourceAdapter
    {
        private readonly ILogger<ProfileAdapter> logger;
        private readonly IResolveActionExecutor actionExecutorResolver;

        public ProfileAdapter(ILogger<ProfileAdapter> logger, IResolveActionExecutor actionExecutorResolver)
        {
            this.logger = logger;
            this.actionExecutorResolver = actionExecutorResolver;
        }

        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            var result = new List<ResourceActionResult>();
            this.logger.LogDebug("Resource actions received as {@ResourceActions}", resourceActions);

            // Actions removed here get no result at all, so callers can receive fewer results than
            // actions sent. An action with null Properties is always kept.
            var nonTunnelResourceActions = resourceActions.Where(actions => !IsActionHasNativeTargetAndCreatedAtServer(actions)).ToList();
            this.logger.LogDebug("Filtered Non-Native Target Resource actions as {@ResourceActions}", nonTunnelResourceActions);

            // Resource actions are grouped based to action type (install or uninstall)
            var actionGroups = nonTunnelResourceActions.GroupBy(r => r.Action)
                .Select(l => l.Select(x => x))
                .OrderByDescending(x => x.First().Action)
                .ToDictionary(x => x.First().Action);
            if (actionGroups.Any())
            {
                // There is one executor call per distinct action. The groups were sorted by Action
                // in descending order before the dictionary was built.
                foreach (var resourceAction in actionGroups)
                {
                    try
                    {
                        var actionExecutor = this.actionExecutorResolver.GetResourceActionExecutor(ResourceType.PROFILES, resourceAction.Key);
                        result.AddRange(await actionExecutor.ExecuteAsync(resourceAction.Value.ToList().AsReadOnly(), deviceUuid, userUuid, resourceMetadata));
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(ex, "Error while executing the actions for the resources {@ResourceAction}.", resourceAction.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true only when all three conditions hold. The action must be a one-time
        /// override, meaning the IsGeneratedByOnetimeOverride property equals True in any case or
        /// the entity flag is true. Its target must match the native target string
        /// case-insensitively, and IsLocalOverride must not be exactly True. Example: an override
        /// property of "true" and an upper-case target with no IsLocalOverride give true, while
        /// adding IsLocalOverride "True" gives false.
        /// </summary>
        private static bool IsActionHasNativeTargetAndCreatedAtServer(ResourceAction resourceAction)
        {
            if (resourceAction.Properties == null)
            {
                return false;
            }

            var overrideFlag = (resourceAction.Properties.TryGetValue("IsGeneratedByOnetimeOverride", out string isGeneratedByOnetimeOverride) &&
                string.Equals(isGeneratedByOnetimeOverride, bool.TrueString, StringComparison.OrdinalIgnoreCase)) ||
                resourceAction.IsGeneratedByOnetimeOverride == true;

            var isNativeTarget = resourceAction.Properties.TryGetValue("target", out string target) &&
                     string.Equals(target, "com.lanvaren.winrtdm", StringComparison.OrdinalIgnoreCase);

            // Unlike the other two checks, this comparison is ordinal and case-sensitive, so
            // "true" does not count as a local override.
            var isLocalTrueFalse = resourceAction.Properties.TryGetValue("IsLocalOverride", out string isLocalOverride) && isLocalOverride == Boolean.TrueString;

            if (!isLocalTrueFalse && overrideFlag && isNativeTarget)
            {
                return true;
            }

            return false;
        }
    }
}
