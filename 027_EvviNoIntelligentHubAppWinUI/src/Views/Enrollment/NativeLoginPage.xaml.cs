/*
 * Code-behind for the native sign-in form. The constructor resolves the view model, gives it the
 * app's blue brush colour as a string, and subscribes to PageLoaded so that the login hint is
 * rendered with links in that colour. The Enter-key handlers form a chain over user, password,
 * email and captcha fields. Each field moves focus forward while a later field is still shown, and
 * otherwise runs the sign-in command when EnableSignin allows it.
 */
using System;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

using Windows.System;

using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment;

public sealed partial class NativeLoginPage : Page
{
    private NativeLoginPageViewModel viewModel;

    public NativeLoginPage()
    {
        InitializeComponent();
        viewModel = ViewModelResolver.AutowireViewModel<NativeLoginPageViewModel>(this);

        // The resource is looked up at construction time, so the hint link colour is fixed when
        // the page is created.
        var color = Application.Current.Resources["HubBlue"] as SolidColorBrush;

        // The view model stores the colour as text, which PageLoaded later passes to the hyperlink
        // formatter.
        viewModel.LoginHintLinkColor = color.Color.ToString();
        viewModel.PageLoaded += ViewModel_PageLoaded;
    }

    private void PasswordText_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            // Enter only advances while a later field (email prompt or captcha) is visible, so
            // sign-in runs only from the last visible field.
            if (viewModel.PromptEmail || viewModel.CaptchaTextVisible)
            {
                // Searching from the window content lets the next-focus lookup cover the whole
                // page rather than just this control.
                FocusManager.TryMoveFocus(FocusNavigationDirection.Next, new FindNextElementOptions { SearchRoot = ((PasswordBox)sender).XamlRoot.Content });
                return;
            }

            // A null view model counts as sign-in disabled, so Enter then does nothing.
            if (viewModel?.EnableSignin ?? false)
            {
                viewModel?.SignInClicked.Execute(null);
            }
        }
    }

    /// <summary>
    /// Shared handler for fields that always pass focus on and never sign in themselves.
    /// </summary>
    private void MoveNext_On_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            FocusManager.TryMoveFocus(FocusNavigationDirection.Next, new FindNextElementOptions { SearchRoot = ((TextBox)sender).XamlRoot.Content });
        }
    }

    
    private void EmailUserAddressText_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            // Captcha is the only field that can follow the email prompt.
            if (viewModel.CaptchaTextVisible)
            {
                FocusManager.TryMoveFocus(FocusNavigationDirection.Next, new FindNextElementOptions { SearchRoot = ((TextBox)sender).XamlRoot.Content });
                return;
            }

            if (viewModel?.EnableSignin ?? false)
            {
                viewModel?.SignInClicked.Execute(null);
            }
        }
    }

    /// <summary>
    /// Captcha is the last field in the chain, so Enter here only tries to sign in.
    /// </summary>
    private void CaptchaText_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            if (viewModel?.EnableSignin ?? false)
            {
                viewModel?.SignInClicked.Execute(null);
            }
        }
    }

    private void UserText_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            // The user field comes first, so any of the three later fields being visible sends
            // focus onward.
            if (
                   viewModel.PasswordTextVisible
                || viewModel.PromptEmail
                || viewModel.CaptchaTextVisible
                )
            {
                FocusManager.TryMoveFocus(FocusNavigationDirection.Next, new FindNextElementOptions { SearchRoot = ((TextBox)sender).XamlRoot.Content });
                return;
            }

            if (viewModel?.EnableSignin ?? false)
            {
                viewModel?.SignInClicked.Execute(null);
            }
        }
    }

    /// <summary>
    /// Runs once the view model reports the page as loaded, by which time both the hint text and
    /// its link colour are set.
    /// </summary>
    private void ViewModel_PageLoaded(object sender, EventArgs e)
    {
        LoginHintText.SetMessageBodyWithHyperlinks(viewModel.LoginHint, viewModel.LoginHintLinkColor);
    }
}
