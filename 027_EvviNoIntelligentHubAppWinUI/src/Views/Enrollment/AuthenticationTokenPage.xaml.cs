/*
 * Lets Enter act as a shortcut on a page where the user types a token and, when shown, a captcha.
 * The constructor obtains the view model, and the two key handlers read its Token and
 * CaptchaTextVisible values to either move focus on or run NextCommand.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using Windows.System;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment
{
    /// <summary>
    /// An authentication page that can be used on its own or navigated to within a Frame.
    /// </summary>
    public sealed partial class AuthenticationTokenPage : Page
    {
        private AuthenticationTokenPageViewModel viewModel;

        public AuthenticationTokenPage()
        {
            InitializeComponent();
            // Kept in a field so the key handlers can read Token and run NextCommand.
            this.viewModel = this.AutowireViewModel<AuthenticationTokenPageViewModel>();
        }

        private void CaptchaText_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                // A null or empty token, or a null view model, makes Enter do nothing.
                if (!string.IsNullOrEmpty(this.viewModel?.Token))
                {
                    this.viewModel?.NextCommand.Execute(null);
                }
            }
        }

        private void TokenText_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                // With the captcha shown, Enter moves focus to the next element in the window
                // content instead of submitting, so the captcha can be filled in first.
                if (this.viewModel.CaptchaTextVisible)
                {
                    var options = new FindNextElementOptions();
                    options.SearchRoot = ((TextBox)sender).XamlRoot.Content;

                    // If no next element is found, focus stays put and nothing else happens.
                    _ = FocusManager.TryMoveFocus(FocusNavigationDirection.Next, options);
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.viewModel?.Token))
                    {
                        this.viewModel?.NextCommand.Execute(null);
                    }
                }
            }
        }
    }
}
