/*
 * Code-behind for a WinUI page that gets its view model from ViewModelResolver, passes it the
 * page's web view, and disposes it when the page unloads.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.WebViews;

public sealed partial class GbAppCatalogPage : Page
{
    public GbAppCatalogPage()
    {
        this.InitializeComponent();
        ViewModel = ViewModelResolver.AutowireViewModel<ViewModels.WebViews.GbAppCatalogPageViewModel>(this);
        // This must follow InitializeComponent, which creates the GbAppWebView field from the
        // XAML.
        ViewModel.Initialize(GbAppWebView);
        Unloaded += GbAppCatalogPage_Unloaded;
    }

    public ViewModels.WebViews.GbAppCatalogPageViewModel ViewModel { get; set; }

    private void GbAppCatalogPage_Unloaded(object sender, RoutedEventArgs e)
    {
        ViewModel.Dispose();
    }
}
