/*
 * Applies NO_OP rule overrides to a device's resource actions by choosing the actions those
 * overrides cover, marking each one as blocked with a no-operation reason, and appending the
 * matching overrides' sources to it. Only overrides whose action type is NO_OP, compared ignoring
 * case, and whose override type is RULE take part, and all others are ignored.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides
{
    public class NoOpOverrideProcessor : INoOpOverrideProcessor
    {
        private readonly ILogger logger;

        public NoOpOverrideProcessor(ILogger<NoOpOverrideProcessor> logger)
        {
            this.logger = logger;
        }

        public List<ResourceAction> PopulateActionStatusAndReasonBasedOnNoOp(List<ResourceAction> resourceActionsForDevice, IEnumerable<OverrideModel> overrides)
        {
            var actionsToBeBlocked = new List<ResourceAction>();

            // A NO_OP rule for ALL resource types selects every action, so the per-type checks are
            // skipped. Without this else, an ALL rule plus an APPS rule would add the app actions
            // twice.
            if (overrides.Any(o => string.Equals(o.ActionType, "NO_OP", System.StringComparison.OrdinalIgnoreCase) && o.OverrideType == OverrideType.RULE && o.ResourceType == ResourceType.ALL))
            {
                actionsToBeBlocked.AddRange(resourceActionsForDevice);
            }
            else
            {
                // APPS and PROFILES are checked independently, so both may apply. Actions of any
                // other type stay unselected.
                if (overrides.Any(o => string.Equals(o.ActionType, "NO_OP", System.StringComparison.OrdinalIgnoreCase) && o.OverrideType == OverrideType.RULE && o.ResourceType == ResourceType.APPS))
                {
                    actionsToBeBlocked.AddRange(resourceActionsForDevice.Where(x => x.Type == ResourceType.APPS));
                }
                if (overrides.Any(o => string.Equals(o.ActionType, "NO_OP", System.StringComparison.OrdinalIgnoreCase) && o.OverrideType == OverrideType.RULE && o.ResourceType == ResourceType.PROFILES))
                {
                    actionsToBeBlocked.AddRange(resourceActionsForDevice.Where(x => x.Type == ResourceType.PROFILES));
                }
            }

            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "By applying NO_OP overrides {@OverrideActionApplied}, actions to be blocked are: {@ActionsToBeBlocked}",
                    overrides
                        .Where(o => string.Equals(o.ActionType, "NO_OP", System.StringComparison.OrdinalIgnoreCase) && o.OverrideType == OverrideType.RULE)
                        .Select(o => new { o.ResourceUuid, o.Version, o.Source, o.ResourceIdentifier }),
                    actionsToBeBlocked.Select(a => new { a.ActionUuid, a.ResourceUuid })
                );
            }

            foreach (var item in actionsToBeBlocked)
            {
                item.Status = ActionStatus.BLOCKED;
                item.StatusReason = ActionStatusReason.NoOperation;
                // Sources come from every NO_OP rule that matches the action's own type or ALL.
                // For example, with both an ALL rule and an APPS rule present, an APPS action gets
                // both sources appended.
                item.Sources.AddRange(overrides
                    .Where(x =>
                        string.Equals(x.ActionType, "NO_OP", System.StringComparison.OrdinalIgnoreCase) &&
                        x.OverrideType == OverrideType.RULE &&
                        (x.ResourceType == item.Type || x.ResourceType == ResourceType.ALL)
                    ).Select(x => x.Source)
                );
            }

            // Selected actions were changed in place, so the same input list is returned, with
            // unselected actions left as they were.
            return resourceActionsForDevice;
        }
    }
}
