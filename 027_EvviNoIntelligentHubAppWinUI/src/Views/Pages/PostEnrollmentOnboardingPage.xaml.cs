/*
 * Resolves and wires a view model when the page is built, fills the welcome text with clickable
 * hyperlinks once the view model reports the page loaded, and lets a configured key stroke open a
 * PIN dialog for leaving focused enrollment. Root grid key presses are checked against the parsed
 * exit stroke, and a match starts the dialog without awaiting it. One flag keeps a single dialog
 * open, while the view model's key block is suspended during the dialog and resumed afterwards, or
 * disabled outright when the dialog cannot be shown.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using WinRT.Interop;
using EvviNo.IntelligentHub.App.Logic.Helpers;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
namespace EvviNo.IntelligentHub.App.WinUI.Views.Pages;

public sealed partial class PostEnrollmentOnboardingPage : Page
{
    /// <summary>
    /// Guards against a second PIN dialog, since the view model event and both key handlers can
    /// each start one.
    /// </summary>
    private bool _isShowingPinDialog;
    public PostEnrollmentOnboardingPage()
    {
        InitializeComponent();
        ViewModel = ViewModelResolver.AutowireViewModel<PostEnrollmentOnboardingPageViewModel>(this);
        ViewModel.PageLoaded += ViewModel_PageLoaded;
        ViewModel.FocusedEnrollmentComboDetected += ViewModel_FocusedEnrollmentComboDetected;
        this.Unloaded += PostEnrollmentOnboardingPage_Unloaded;
    }

    /// <summary>
    /// Removes the three handlers attached in the constructor, this one included.
    /// </summary>
    private void PostEnrollmentOnboardingPage_Unloaded(object sender, RoutedEventArgs e)
    {
        this.Unloaded -= PostEnrollmentOnboardingPage_Unloaded;
        ViewModel.PageLoaded -= ViewModel_PageLoaded;
        ViewModel.FocusedEnrollmentComboDetected -= ViewModel_FocusedEnrollmentComboDetected;
    }

    private void ViewModel_PageLoaded(object? sender, EventArgs e)
    {
        // Runs the text update and focus change through the view model's UI dispatcher.
        ViewModel.UiDispatcher.SafeAction(() =>
        {
            try
            {
                // The bodytext can also contain hyperlinks that we want to set up so they're clickable
                WelcomeBodyText.SetMessageBodyWithHyperlinks(ViewModel.BodyText);
            }
            catch (Exception ex)
            {
                ViewModel.logger?.LogError(ex, nameof(ViewModel_PageLoaded));
            }

            // Runs even when hyperlink setup failed, so the grid's key handlers can still receive
            // key strokes.
            RootGrid.Focus(FocusState.Programmatic);
        });
    }

    private PostEnrollmentOnboardingPageViewModel ViewModel { get; set; }

    private void ViewModel_FocusedEnrollmentComboDetected(object? sender, EventArgs e)
    {
        // Not awaited; the dialog method catches and logs its own errors.
        _ = ShowFocusedPinDialogAsync();
    }

    private async Task ShowFocusedPinDialogAsync()
    {
        if (_isShowingPinDialog)
        {
            return;
        }

        if (ViewModel == null)
        {
            return;
        }

        if (!ViewModel.ShouldAllowFocusedEnrollmentExit)
        {
            return;
        }

        IResourceLoader? loader = ViewModelResolver.ServiceProvider?.GetService<IResourceLoader>();
        if (loader == null)
        {
            ViewModel.logger?.LogWarning("IResourceLoader unavailable; cannot show PIN dialog. Disabling keyboard block to avoid locking user.");
            // Without a dialog there is no exit path, so the key block is turned off instead of
            // being left active.
            ViewModel.DisableKeyBlock();
            return;
        }

        if (XamlRoot == null)
        {
            ViewModel.logger?.LogWarning("XamlRoot is null; cannot show PIN dialog yet. Disabling keyboard block to avoid locking user.");
            ViewModel.DisableKeyBlock();
            return;
        }

        // Set only after every early return, so a failed check never leaves the flag stuck on.
        _isShowingPinDialog = true;

        try
        {
            // Ensure KeyDown following an Enter keypress doesn't re-trigger the dialog
            ViewModel.SuspendKeyBlockForPinDialog();

            FocusedPinControl dialog = new FocusedPinControl(ViewModel, loader)
            {
                XamlRoot = XamlRoot,
            };

            _ = await dialog.ShowAsync();
        }
        catch (Exception ex)
        {
            ViewModel.logger?.LogError(ex, nameof(ShowFocusedPinDialogAsync));
        }
        finally
        {
            _isShowingPinDialog = false;
            // Runs after a normal close or an exception, so the key block is restored either way.
            ViewModel.ResumeKeyBlockAfterPinDialogClosed();
        }
    }

    private void RootGrid_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
    {
        TryShowFocusedEnrollmentPinDialog(e);
    }

    private void RootGrid_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        TryShowFocusedEnrollmentPinDialog(e);
    }

    private void TryShowFocusedEnrollmentPinDialog(KeyRoutedEventArgs e)
    {
        if (ViewModel == null)
        {
            return;
        }

        if (!ViewModel.ShouldAllowFocusedEnrollmentExit)
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(ViewModel.FocusedEnrollmentExitKeyStroke))
        {
            return;
        }

        // An exit stroke that cannot be parsed makes key presses do nothing here.
        if (!FocusedEnrollmentKeyStrokeHelper.TryParse(ViewModel.FocusedEnrollmentExitKeyStroke, out FocusedEnrollmentKeyStrokeHelper.ParsedKeyStroke parsed))
        {
            return;
        }

        if (!FocusedEnrollmentKeyStrokeHelper.Matches(parsed, e.Key))
        {
            return;
        }

        // Marks the key handled so it is not routed further.
        e.Handled = true;
        _ = ShowFocusedPinDialogAsync();
    }
}
