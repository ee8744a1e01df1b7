using EvviNo.IntelligentHub.App.WinUI.Resolver;

using Microsoft.UI.Xaml.Controls;

using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment;

/// <summary>
/// A page for entering the Eobo username.
/// </summary>
public sealed partial class EoboUsernamePage : Page
{
    private EoboUsernamePageViewModel viewModel;

    public EoboUsernamePage()
    {
        this.InitializeComponent();
        // The view model is kept so the KeyDown handler can check Username and run NextCommand.
        viewModel = ViewModelResolver.AutowireViewModel<EoboUsernamePageViewModel>(this);
    }

    /// <summary>
    /// Handle the 'Enter' key pressed by user
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">KeyRoutedEventArgs args</param>
    private void UserText_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
    {
        if (e.Key == Windows.System.VirtualKey.Enter)
        {
            // The binding updates on every keystroke, so Username already holds the typed text
            // when Enter arrives. An empty name leaves Enter ignored.
            if (!string.IsNullOrEmpty(viewModel?.Username))
            {
                viewModel?.NextCommand.Execute(null);
            }
        }
    }
}
