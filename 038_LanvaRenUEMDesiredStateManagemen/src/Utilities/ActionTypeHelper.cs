/*
 * Turns a nullable numeric action type id into its string name, with null treated as 0
 * ("UNKNOWN").
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    internal static class ActionTypeHelper
    {
        private static readonly Dictionary<int, string> ActionTypeMappings = new Dictionary<int, string>
        {
            [0] = "UNKNOWN",
            [1] = "INSTALL",
            [2] = "REMOVE",
            [3] = "RE_INSTALL",
            [4] = "UPGRADE",
            [5] = "STOP_TRACKING",
            [6] = "CLEAR_CONFIG"
        };

        internal static string GetActionTypeString(int? actionTypeId)
        {
            int actionType = actionTypeId ?? 0;
            // Only ids 0 to 6 are keys. For example, 7 or -1 makes the indexer throw
            // KeyNotFoundException, while null returns "UNKNOWN".
            return ActionTypeMappings[actionType];
        }
    }
}
