/*
 * Drives a EULA overlay backed by a view model in DataContext. When the overlay root becomes
 * visible, it moves focus to the decline button, makes sure the WebView2 core exists and loads the
 * EULA HTML. Both the visibility callback and the WebView2 initialized handler call
 * NavigateToEulaContent. Pressing Escape runs the view model's decline command. WebView2 setup and
 * navigation errors are logged through the resolver's service provider rather than thrown.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;
using Windows.System;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class EulaOverlayControl : UserControl
    {
        public EulaOverlayControl()
        {
            this.InitializeComponent();
            // Watches the Visibility of OverlayRoot, not of the control itself, so showing and
            // hiding are keyed to that inner element.
            OverlayRoot.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, OnOverlayVisibilityChanged);
        }

        private async void OnOverlayVisibilityChanged(DependencyObject sender, DependencyProperty dp)
        {
            if (OverlayRoot.Visibility == Visibility.Visible)
            {
                // Focus is queued on the dispatcher, so it runs after this callback returns rather
                // than during the visibility change.
                this.DispatcherQueue.TryEnqueue(() =>
                {
                    DeclineButton?.Focus(FocusState.Programmatic);
                });

                // Load web view content if available
                try
                {
                    // The core is only created when absent; once it exists, navigation happens
                    // immediately.
                    if (EulaContentWebView.CoreWebView2 == null)
                    {
                        await EulaContentWebView.EnsureCoreWebView2Async();
                    }

                    NavigateToEulaContent();
                }
                catch (System.Exception ex)
                {
                    // This is an async void handler, so any uncaught exception would escape to the
                    // dispatcher; it is logged here instead. If no logger is registered,
                    // GetService yields null and logging is skipped.
                    ViewModelResolver.ServiceProvider.GetService<ILogger<EulaOverlayControl>>()?.LogError(ex, nameof(OnOverlayVisibilityChanged));
                }
            }
        }

        private void OnCoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
        {
            try
            {
                // Global settings are applied on the new core before the first navigation into it.
                sender.CoreWebView2.ApplyGobalSettiings();
                NavigateToEulaContent();
            }
            catch (System.Exception ex)
            {
                ViewModelResolver.ServiceProvider.GetService<ILogger<EulaOverlayControl>>()?.LogError(ex, nameof(OnCoreWebView2Initialized));
            }
        }

        private void NavigateToEulaContent()
        {
            // Does nothing when DataContext is not an IEulaOverlayViewModel or when the EULA
            // content is null or empty.
            if (DataContext is IEulaOverlayViewModel dataContextAsVm)
            {
                if (!string.IsNullOrEmpty(dataContextAsVm.EulaContent?.Content))
                {
                    EulaContentWebView.NavigateToString(dataContextAsVm.EulaContent!.Content);
                }
            }
        }

        private void OnOverlayKeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Escape)
            {
                if (DataContext is IEulaOverlayViewModel dataContextAsVm)
                {
                    dataContextAsVm.DeclineCommand.Execute(null);
                }

                // Escape is marked handled even when no view model is bound, so it stops bubbling
                // to parent elements.
                e.Handled = true;
            }
        }
    }
}
