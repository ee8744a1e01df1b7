/*
 * Shows a PIN prompt whose texts come from the resource loader and checks the entry against the
 * PIN held by the enrollment view model. The continue button and the Enter key both call
 * VerifyPin. A match hides the dialog and tells the view model to go on. A mismatch shows a
 * localized error and leaves the dialog open for another try.
 */
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using Windows.System;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    public sealed partial class FocusedPinControl : ContentDialog
    {
        private readonly PostEnrollmentOnboardingPageViewModel viewModel;
        private readonly IResourceLoader resourceLoader;

        public FocusedPinControl(PostEnrollmentOnboardingPageViewModel viewModel, IResourceLoader resourceLoader)
        {
            this.viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            this.resourceLoader = resourceLoader ?? throw new ArgumentNullException(nameof(resourceLoader));
            this.InitializeComponent();

            PinPromptLabel.Text = this.resourceLoader.GetString("FocusedEnrollmentPinPrompt");
            this.Title = this.resourceLoader.GetString("FocusedEnrollmentPinTitle");
            PrimaryButtonText = this.resourceLoader.GetString("FocusedEnrollmentContinue");
            CloseButtonText = this.resourceLoader.GetString("FocusedEnrollmentCancel");
            PinEntry.PlaceholderText = this.resourceLoader.GetString("FocusedEnrollmentPinPlaceholder");
            this.viewModel.logger?.LogInformation("[FocusedPinControl] Dialog initialized.");
        }

        private void ContinueButton_Click(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // Cancelling the built-in close keeps the dialog open, so only VerifyPin decides
            // whether it closes, on a matching PIN.
            args.Cancel = true;
            VerifyPin();
        }

        private void PinEntry_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                VerifyPin();
                // Marking Enter handled stops the key from being routed further once the PIN has
                // been checked.
                e.Handled = true;
            }
        }

        private void VerifyPin()
        {
            // Both sides are trimmed and null becomes empty. For example, " 1234 " matches a
            // configured "1234", and an empty entry matches when no PIN is configured.
            string enteredPin = (PinEntry?.Password ?? string.Empty).Trim();
            string expectedPin = (viewModel.FocusedModeEnrollmentPin ?? string.Empty).Trim();

            // Only whether each PIN is non-empty is logged, never the digits.
            viewModel.logger?.LogInformation(
                "[FocusedPinControl] VerifyPin called. PinEntered={PinEntered}, PinConfigured={PinConfigured}",
                !string.IsNullOrEmpty(enteredPin),
                !string.IsNullOrEmpty(expectedPin));

            // Ordinal comparison needs the same characters in the same order, with no culture or
            // case folding.
            if (string.Equals(enteredPin, expectedPin, StringComparison.Ordinal))
            {
                viewModel.logger?.LogInformation("[FocusedPinControl] PIN matched. Closing dialog and proceeding to Hub Catalog.");
                ErrorText.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
                // The dialog is hidden before the view model is told, so whatever the view model
                // does next starts with this dialog closed.
                Hide();
                viewModel.OnFocusedEnrollmentPinVerified();
            }
            else
            {
                viewModel.logger?.LogWarning("[FocusedPinControl] PIN mismatch. Showing error to user.");
                ErrorText.Text = resourceLoader.GetString("FocusedEnrollmentPinIncorrect");
                ErrorText.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
            }
        }
    }
}
