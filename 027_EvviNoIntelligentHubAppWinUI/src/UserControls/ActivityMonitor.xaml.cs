/*
 * Shows an activity monitor control. Its constructor shows one of two animation containers to
 * match the current light or dark theme and resolves a view model, which the load handler then
 * asks to load app install data.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Catalog;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.Logic.Utils;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class ActivityMonitor : UserControl
    {
        private IActivityMonitorViewModel viewModel;
        public ActivityMonitor()
        {       
            this.InitializeComponent();
            var isThemeDark = global::EvviNo.IntelligentHub.App.Logic.Utils.Helper.IsCurrentThemeDark();
            // The theme is read only here, so later theme changes do not swap which container is
            // visible.
            AnimatedVisualPlayerContainerLight.Visibility = isThemeDark ? Visibility.Collapsed : Visibility.Visible;
            AnimatedVisualPlayerContainerDark.Visibility = isThemeDark ? Visibility.Visible : Visibility.Collapsed;
            viewModel = ViewModelResolver.AutowireViewModel<IActivityMonitorViewModel>(this);
        }
        private void ActivityMonitor_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check means a view model that failed to resolve simply skips loading.
            viewModel?.LoadAppInstallData();          
        }
    }
}
