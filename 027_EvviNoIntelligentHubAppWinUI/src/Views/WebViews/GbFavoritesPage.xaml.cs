/*
 * Hosts a web view page: the constructor builds the XAML tree, gets a view model from the
 * resolver, hands it the page's web view, and disposes it on unload.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews;

namespace EvviNo.IntelligentHub.App.WinUI.Views.WebViews
{
    public sealed partial class GbFavoritesPage : Page
    {
        public GbFavoritesPage()
        {
            InitializeComponent();
            ViewModel = ViewModelResolver.AutowireViewModel<GbFavoritesPageViewModel>(this);
            // Must follow InitializeComponent, which creates GbFavoritesWebView.
            ViewModel.Initialize(GbFavoritesWebView);
            Unloaded += GbFavoritesPage_Unloaded;
        }

        public GbFavoritesPageViewModel ViewModel { get; set; }

        private void GbFavoritesPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releases the view model each time the page unloads.
            ViewModel.Dispose();
        }
    }
}
