/*
 * Looks up a numeric priority for a named action under a device type in an ActionPriorityConfig.
 * Both methods run the same three-step lookup: the config's device-type entry, then its priority
 * list, then the priority entry whose name matches. They return double.MaxValue as soon as any
 * step finds nothing. They differ only in which string is matched against the priority names.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class ActionPriorityHelper
    {
        public static double CalculateAdminActionsPriority(string action, string deviceType, ActionPriorityConfig config)
        {
            // A null deviceType, or a config with no action entries, gives the double.MaxValue
            // sentinel.
            if (deviceType == null || config.Actions == null || config.Actions.Count == 0)
                return double.MaxValue;
            
            // Each device type may appear at most once, because SingleOrDefault throws
            // InvalidOperationException when two entries match.
            var deviceTypeActions = config.Actions.SingleOrDefault(d => d.DeviceType == deviceType);
            if (deviceTypeActions == null || deviceTypeActions.Priorities == null || deviceTypeActions.Priorities.Count <= 0)
                return double.MaxValue;

            // Names are compared with ordinal, case-sensitive string equality, and a duplicated
            // name makes SingleOrDefault throw.
            var actionAndPriority = deviceTypeActions.Priorities.SingleOrDefault(p => p.Name == action);
            if (actionAndPriority == null)
                return double.MaxValue;

            return actionAndPriority.Priority;
        }

        public static double CalculateResourceActionsPriority(string actionResourceType, string deviceType, ActionPriorityConfig config)
        {
            // Same guards as the admin lookup; here Count <= 0 and Count == 0 behave the same.
            if (deviceType == null || config.Actions == null || config.Actions.Count <= 0)
                return double.MaxValue;

            var deviceTypeActions = config.Actions.SingleOrDefault(d => d.DeviceType == deviceType);
            if (deviceTypeActions == null || deviceTypeActions.Priorities == null || deviceTypeActions.Priorities.Count <= 0)
                return double.MaxValue;

            var actionAndPriority = deviceTypeActions.Priorities.SingleOrDefault(p => p.Name == actionResourceType);
            if (actionAndPriority == null)
                return double.MaxValue;

            return actionAndPriority.Priority;
        }    
    }
}
