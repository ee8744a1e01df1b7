/*
 * Hosts a web view page: the constructor resolves its view model, hands it the page's web view
 * control, and disposes the view model when the page unloads.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml;
using EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.WebViews
{
    public sealed partial class GbNotificationsPage : Page
    {
        public GbNotificationsPageViewModel ViewModel { get; set; }

        public GbNotificationsPage()
        {
            this.InitializeComponent();

            ViewModel = ViewModelResolver.AutowireViewModel<GbNotificationsPageViewModel>(this);
            // This must follow InitializeComponent, which creates the named web view control
            // passed here.
            ViewModel.Initialize(GreenBoxNotificationsWebView);
            this.Unloaded += GbNotificationsPage_Unloaded;
        }
        private void GbNotificationsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs on each Unloaded event, while the view model is created only once, in the
            // constructor.
            ViewModel.Dispose();
        }
    }
}
