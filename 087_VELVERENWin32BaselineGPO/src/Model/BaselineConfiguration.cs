/*
 * Groups the boolean switches that steer a baseline apply run. Every constructor argument is
 * optional and defaults to false, so new BaselineConfiguration() gives a configuration with all
 * six switches off. The properties stay settable after construction.
 */
namespace VELVEREN.Win32.BaselineGPO.Model
{
    public class BaselineConfiguration
    {
        public BaselineConfiguration(bool reapply = false, bool forceReapply = false, bool isActiveUserSession = false, bool onlyApplyUserSession = false, bool isBaselineNoUserFeatureEnabled = false, bool isBaselineViaDsmFeatureEnabled = false)
        {
            Reapply = reapply;
            ForceReapply = forceReapply;
            IsActiveUserSession = isActiveUserSession;
            OnlyApplyUserSession = onlyApplyUserSession;
            IsBaselineNoUserFeatureEnabled = isBaselineNoUserFeatureEnabled;
            IsBaselineViaDsmFeatureEnabled = isBaselineViaDsmFeatureEnabled;
        }

        public bool Reapply { get; set; }
        /// <summary>
        /// Kept apart from Reapply: nothing here links the two, so setting one does not set the
        /// other.
        /// </summary>
        public bool ForceReapply { get; set; }
        public bool IsActiveUserSession { get; set; }

        public bool OnlyApplyUserSession { get; set; }

        public bool IsBaselineNoUserFeatureEnabled { get; set; }

        public bool IsBaselineViaDsmFeatureEnabled { get; set; }
    }
}
