/*
 * Holds feature settings: two resource-type strings and a user management call switch that
 * defaults to off.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Commons
{
    public class FeatureConfiguration
    {
        public string BlockRemoveActionForResourceTypes { get; set; }

        public string ForceOfflineCheckinForResourceTypes { get; set; }

        public bool EnableUserManagementServiceApiCall { get; set; } = false;
    }
}
