using EvviNo.IntelligentHub.App.WinUI.Resolver;

using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment;

/// <summary>
/// A text page for Eobo User Confirmation
/// </summary>
public sealed partial class EoboConfirmUserPage : Page
{
    private EoboConfirmUserPageViewModel viewModel;

    public EoboConfirmUserPage()
    {
        this.InitializeComponent();
        // The view model is kept so the Enter handlers can read Username and run NextCommand.
        viewModel = ViewModelResolver.AutowireViewModel<EoboConfirmUserPageViewModel>(this);

    }

    /// <summary>
    /// Handle the 'Enter' key pressed by user
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">KeyRoutedEventArgs args</param>
    private void HandleEnterClick(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == Windows.System.VirtualKey.Enter)
        {
            // Enter continues only once a user name is present; with an empty or null Username it
            // does nothing.
            if (!string.IsNullOrEmpty(viewModel?.Username))
            {
                viewModel?.NextCommand.Execute(null);
            }
        }
    }

    /// <summary>
    /// Perform equivalent of "tab" key click on UI Level, this occurs because username field for emailUsername is mixed with domain name, and we can't remove domain name.
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">KeyRoutedEventArgs args</param>
    private void EmailUsernameText_KeyUp(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == Windows.System.VirtualKey.Enter)
        {
            TextBox textBox = (TextBox)sender;
            // Enter acts like Tab here because this field holds the user name mixed with the
            // domain name. Searching from the window content lets focus move past this page's own
            // panels.
            FocusManager.TryMoveFocus(FocusNavigationDirection.Next, new FindNextElementOptions()
            {
                SearchRoot = textBox.XamlRoot.Content
            });
        }
    }

}
