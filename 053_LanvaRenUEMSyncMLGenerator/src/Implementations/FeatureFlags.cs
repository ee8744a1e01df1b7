/*
 * Carries two switches for payload generation: whether registry detection may use comparison
 * operators, and whether app binaries via link are enabled, the latter off unless passed.
 */
namespace LanvaRen.UEM.SyncML.Generator.Implementations
{
    public class FeatureFlags
    {
        public FeatureFlags(bool shouldAllowRegistryDetectionToUseComparisonOperators, bool isAppBinaryViaLinkEnabled = false)
        {
            ShouldAllowRegistryDetectionToUseComparisonOperators = shouldAllowRegistryDetectionToUseComparisonOperators;
            IsAppBinaryViaLinkEnabled = isAppBinaryViaLinkEnabled;
        }

        public bool ShouldAllowRegistryDetectionToUseComparisonOperators { get; set; }

        public bool IsAppBinaryViaLinkEnabled { get; set; }
    }
}
