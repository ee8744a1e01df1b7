using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.FeatureHelper;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Utilities.WindowsServicesManagement
{
    public class WindowsServicesManagementUtility : IWindowsServicesManagementUtility
    {
        private readonly IFeatureHelper featureHelper;

        public WindowsServicesManagementUtility(IFeatureHelper featureHelper)
        {
            this.featureHelper = featureHelper;
        }

        public Task<bool> IsWindowsServicesManagementEnabledAsync() =>
            this.featureHelper.IsFeatureEnabledAsync(FeatureConstant.WindowsServicesManagementFeatureFlag);
    }
}
