/*
 * Reads boolean flags from a drift property map. A flag counts only when its key is present and
 * its value parses as a boolean true, which bool.TryParse accepts in any letter case. Values such
 * as "yes" or "1", a missing key, and a null map all read as false.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class DriftPropertiesExtensions
    {

        public static bool IsInitialOfflineCheckin(this Dictionary<string, string>? driftProperties)
        {
            bool isInitialOfflineCheckin = false;
            string driftPropertyValue;
            return driftProperties != null && driftProperties.TryGetValue("IsInitialHydrationOfflineCheckin", out driftPropertyValue) && bool.TryParse(driftPropertyValue, out isInitialOfflineCheckin) && isInitialOfflineCheckin;
        }

        public static bool IsDiagnosticOrPendingActionsCheckin(this Dictionary<string, string>? driftProperties)
        {
            bool isDiagnosticOrPendingActionsRequired = false;
            string driftPropertyValue;

            // Either the diagnostic flag or the pending flag is enough; the pending key is looked
            // up only when the diagnostic flag is absent or not true.
            return driftProperties != null && ((driftProperties.TryGetValue("IsDiagnosticResourceActionGeneration", out driftPropertyValue) && bool.TryParse(driftPropertyValue, out isDiagnosticOrPendingActionsRequired) && isDiagnosticOrPendingActionsRequired) ||
                (driftProperties.TryGetValue("IsPendingResourceActionGeneration", out driftPropertyValue) && bool.TryParse(driftPropertyValue, out isDiagnosticOrPendingActionsRequired) && isDiagnosticOrPendingActionsRequired));
        }
    }
}
