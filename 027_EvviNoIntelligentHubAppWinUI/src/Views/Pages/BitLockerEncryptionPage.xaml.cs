using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Serilog;
using EvviNo.IntelligentHub.App.Logic.ViewModels;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using Windows.System;
using EvviNo.Hub.HubApi;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Pages
{
    public sealed partial class BitLockerEncryptionPage : Page
    {
        /// <summary>
        /// The view model comes from AutowireViewModel; it is kept here so the key handlers can
        /// read EnableEncrypt and PasswordType.
        /// </summary>
        private BitLockerEncryptionPageViewModel ViewModel { get; set; }
        public BitLockerEncryptionPage()
        {
            this.InitializeComponent();
            // This runs after InitializeComponent, so the controls already exist when the view
            // model is wired.
            ViewModel = ViewModelResolver.AutowireViewModel<BitLockerEncryptionPageViewModel>(this);

        }

        /// <summary>
        /// Event to trigger Enable Command using keyboard Enter button
        /// </summary>
        private void ConfirmPasswordText_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                // A null view model counts as not enabled, so Enter does nothing until encryption
                // is allowed.
                if (ViewModel?.EnableEncrypt ?? false)
                {
                    ViewModel?.EncryptCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Event to change the focus to ConfirmPassword TextBox using keyboard Enter button
        /// </summary>
        private void PasswordText_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                // Focus moves to the next element within the window content, from the password box
                // to the confirm box.
                FocusManager.TryMoveFocus(FocusNavigationDirection.Next, new FindNextElementOptions { SearchRoot = (sender as PasswordBox).XamlRoot.Content });
            }
        }

        /// <summary>
        /// Used to restrict the input type in the password and confirm password fields. Supports only Enter and numeric key board
        /// </summary>
        private void PasswordText_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
        {
            // Only PIN mode filters keys; in password mode every key reaches the box.
            if (ViewModel.PasswordType == BitlockerPromptCommunicationType.PIN)
            {
                if (e.Key is >= VirtualKey.Number0 and <= VirtualKey.Number9 or >= VirtualKey.NumberPad0 and <= VirtualKey.NumberPad9)
                {
                    return;
                }

                // The key code is cast straight to a char, so any key that doesn't map to a
                // control or digit character is swallowed.
                if (!(Char.IsControl(Convert.ToChar((int)e.Key)) || Char.IsNumber(Convert.ToChar((int)e.Key))))
                {
                    e.Handled = true;
                }
            }
        }
    }
}
