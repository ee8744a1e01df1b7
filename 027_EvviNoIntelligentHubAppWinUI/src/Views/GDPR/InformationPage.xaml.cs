/*
 * WinUI page that gets its view model from the resolver after loading its XAML, then hands each
 * navigation event to that view model.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR;

namespace EvviNo.IntelligentHub.App.WinUI.Views.GDPR;

public sealed partial class InformationPage : Page
{
    public InformationPage()
    {
        InitializeComponent();
        ViewModel = ViewModelResolver.AutowireViewModel<InformationPageViewModel>(this);
    }

    private InformationPageViewModel ViewModel { get; set; }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // The view model receives the navigation arguments only after the base page has processed
        // them.
        ViewModel.HandleNavigatedTo(e);
    }
}
