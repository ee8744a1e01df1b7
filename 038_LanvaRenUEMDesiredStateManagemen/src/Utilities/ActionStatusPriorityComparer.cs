/*
 * Orders ActionModel instances in two tiers for sorting. PROCESSED or DEVICE_STATE_CONFIRMED
 * actions sort after all other actions in ascending order, and actions within a tier compare
 * equal.
 */
using EnsureThat;
using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public class ActionStatusPriorityComparer : IComparer<ActionModel>
    {
        public int Compare(ActionModel firstAction, ActionModel secondAction)
        {
            // Null actions throw instead of being given a place in the order.
            Ensure.That(firstAction, nameof(firstAction)).IsNotNull();
            Ensure.That(secondAction, nameof(secondAction)).IsNotNull();

            var firstActionPriority = firstAction.Status == ActionStatus.PROCESSED || firstAction.Status == ActionStatus.DEVICE_STATE_CONFIRMED ? 1 : 0;
            var secondActionPriority = secondAction.Status == ActionStatus.PROCESSED || secondAction.Status == ActionStatus.DEVICE_STATE_CONFIRMED ? 1 : 0;

            // Example: FAILED scores 0 and PROCESSED scores 1, so 0.CompareTo(1) is -1 and FAILED
            // sorts first.
            return firstActionPriority.CompareTo(secondActionPriority);
        }
    }
}
