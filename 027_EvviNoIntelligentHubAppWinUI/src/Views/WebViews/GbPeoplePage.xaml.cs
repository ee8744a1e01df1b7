using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.WebViews;

public sealed partial class GbPeoplePage : Page
{
    /// <summary>
    /// ViewModel must be assigned before InitializeComponent's bindings update and Initialize needs
    /// GbPeopleWebView, which exists only after InitializeComponent. Unloaded disposes the
    /// ViewModel, so the page is not meant to be reloaded after it closes; a reloaded instance
    /// would reuse a disposed ViewModel.
    /// </summary>
    public GbPeoplePage()
    {
        // Initialize the component
        this.InitializeComponent();
        
        // Get the ViewModel from the resolver
        ViewModel = ViewModelResolver.AutowireViewModel<GbPeoplePageViewModel>(this);
        
        // Initialize the ViewModel
        ViewModel.Initialize(GbPeopleWebView);
        
        // Clean-up when leaving this page
        Unloaded += GbPeoplePage_Unloaded;
    }

    /// <summary>
    /// Backing property for ViewModel
    /// </summary>
    public GbPeoplePageViewModel ViewModel { get; set; }
    
    /// <summary>
    /// Releases and cleans up resources
    /// </summary>
    /// <param name="sender">Object from whom this even has been sent</param>
    /// <param name="e">Event related data</param>
    private void GbPeoplePage_Unloaded(object sender, RoutedEventArgs e)
    {
        // Dispose the ViewModel to prevent processing of any pending asynchronous activities
        ViewModel.Dispose();
    }
}
