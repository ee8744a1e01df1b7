/*
 * Renders one notification card, reports when it first becomes visible, and hosts an optional
 * banner video in a WebView2. On load it reads the view model in DataContext: for a banner video
 * with a URL it creates or retargets a WebView2 inside BannerVideoHost on the dispatcher, and
 * otherwise tears any existing one down. Once the web view's core initializes, a script run at
 * DOMContentLoaded pauses and mutes the page's videos. Layout updates drive the visibility checks,
 * whose two flags let the read and viewed commands fire at most once per control instance.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Notification;
using EvviNo.IntelligentHub.App.WinUI.Extensions;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification;

public sealed partial class NotificationShortCardControl : UserControl
{
    /// <summary>
    /// Set before the read command runs, so reading is attempted at most once even if CanExecute
    /// returns false at that moment.
    /// </summary>
    private bool isMarkedReadOnVisible;
    private bool isMarkedViewedOnVisible;

    private WebView2? bannerWebView;

    public NotificationShortCardControl()
    {
        InitializeComponent();

        Loaded += NotificationShortCardControl_Loaded;
        Unloaded += NotificationShortCardControl_Unloaded;
    }

    /// <summary>
    /// An element counts as visible when its bounds, mapped into the root's coordinates, overlap
    /// the root's rectangle; edges that only touch still count, so an element whose Top is 600
    /// inside a root 600 high returns true. Zero size or no root returns false.
    /// </summary>
    private static bool IsElementVisible(FrameworkElement element)
    {
        var root = GetRootElement(element);
        if (root == null || element.ActualWidth <= 0 || element.ActualHeight <= 0)
        {
            return false;
        }

        var elementBounds = element.TransformToVisual(root)
            .TransformBounds(new Windows.Foundation.Rect(0, 0, element.ActualWidth, element.ActualHeight));

        var rootBounds = new Windows.Foundation.Rect(0, 0, root.ActualWidth, root.ActualHeight);

        return !(elementBounds.Right < rootBounds.Left ||
                 elementBounds.Left > rootBounds.Right ||
                 elementBounds.Bottom < rootBounds.Top ||
                 elementBounds.Top > rootBounds.Bottom);
    }

    /// <summary>
    /// Walks VisualTreeHelper parents to the topmost ancestor; yields null when that ancestor is
    /// not a FrameworkElement, which IsElementVisible treats as not visible.
    /// </summary>
    private static FrameworkElement GetRootElement(DependencyObject element)
    {
        var current = element;
        var parent = VisualTreeHelper.GetParent(current);
        while (parent != null)
        {
            current = parent;
            parent = VisualTreeHelper.GetParent(current);
        }
        return current as FrameworkElement;
    }

    private async void NotificationShortCardControl_Loaded(object sender, RoutedEventArgs e)
    {
        await TryInitializeBannerWebViewAsync();
    }

    private void NotificationShortCardControl_Unloaded(object sender, RoutedEventArgs e)
    {
        LayoutUpdated -= OnLayoutUpdated;
        UnloadBannerWebView();
    }

    private void OnLayoutUpdated(object sender, object e)
    {
        CheckAndMarkReadIfNeeded();
        CheckAndMarkViewedIfNeeded();
    }

    private void CheckAndMarkReadIfNeeded()
    {
        if (this.isMarkedReadOnVisible)
        {
            return;
        }

        var notification = this.DataContext as NotificationShortCardControlViewModel;
        if (notification == null)
        {
            return;
        }

        if (!notification.IsUnreadInformationalNotification)
        {
            return;
        }

        if (IsElementVisible(this))
        {
            this.isMarkedReadOnVisible = true;

            if (notification.ReadInformationNotificationCommand?.CanExecute(null) == true)
            {
                notification.ReadInformationNotificationCommand.Execute(null);
            }
        }
    }

    private void CheckAndMarkViewedIfNeeded()
    {
        if (isMarkedViewedOnVisible)
        {
            return;
        }

        var notification = this.DataContext as NotificationShortCardControlViewModel;
        if (notification == null)
        {
            return;
        }

        // Unlike the read path, viewed is recorded for any notification type and the command is
        // executed without a CanExecute check.
        if (IsElementVisible(this))
        {
            this.isMarkedViewedOnVisible = true;

            notification.MarkViewedNotificationCommand.Execute(null);
        }
    }

    private async Task TryInitializeBannerWebViewAsync()
    {
        var viewModel = this.DataContext as NotificationShortCardControlViewModel;
        if (viewModel is not null && viewModel.IsBannerVideo && !string.IsNullOrEmpty(viewModel.BannerSourceUrl))
        {
            // Completed inside the queued callback so the method resumes only after the web view
            // exists or has its new source; if enqueueing fails, the await is skipped.
            var enqueued = new TaskCompletionSource();
            var isEnqueued = this.DispatcherQueue.TryEnqueue(() =>
            {
                // An existing web view is reused, and its Source is replaced only when the URL
                // string differs, avoiding a reload of the same banner.
                if (this.bannerWebView == null)
                {
                    this.bannerWebView = new WebView2
                    {
                        Source = new System.Uri(viewModel.BannerSourceUrl),
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        IsHitTestVisible = false
                    };

                    this.BannerVideoHost.Children.Clear();
                    this.BannerVideoHost.Children.Add(this.bannerWebView);

                    this.bannerWebView.CoreWebView2Initialized += WebView_CoreWebView2Initialized;
                }
                else
                {
                    //update only source
                    if (this.bannerWebView.Source?.ToString() != viewModel.BannerSourceUrl)
                    {
                        this.bannerWebView.Source = new System.Uri(viewModel.BannerSourceUrl);
                    }
                }
                enqueued.TrySetResult();
            });

            if (isEnqueued)
            {
                await enqueued.Task;
            }

            // Forcing core creation raises CoreWebView2Initialized, which hooks the pause script;
            // if creation throws, the web view is torn down.
            if (this.bannerWebView is not null)
            {
                try
                {
                    await this.bannerWebView.EnsureCoreWebView2Async();
                }
                catch (Exception)
                {
                    UnloadBannerWebView();
                }
            }
        }
        else
        {
            // Not a video banner or no URL: any web view left from an earlier DataContext is
            // removed.
            UnloadBannerWebView();
        }
    }
    /// <summary>
    /// Work is queued on the dispatcher so this can be called from any continuation; any exception
    /// during teardown is swallowed.
    /// </summary>
    private void UnloadBannerWebView()
    {
        // Ensure UI-thread safety
        this.DispatcherQueue.TryEnqueue(() =>
        {
            try
            {
                this.bannerWebView = this.bannerWebView.UnloadBannerWebView();

                // Remove from visual tree
                this.BannerVideoHost?.Children.Remove(this.bannerWebView);

                // Dispose native resources
                (this.bannerWebView as IDisposable)?.Dispose();
                this.bannerWebView = null;
            }
            catch
            {
            }
        });
    }

    private void WebView_CoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
    {
        // DOMContentLoaded is attached only when the core object exists, so the script then runs
        // on each document load of this web view.
        if (sender.CoreWebView2 != null)
        {
            sender.CoreWebView2.DOMContentLoaded += WebView_DOMContentLoaded;
        }
    }

    private async void WebView_DOMContentLoaded(Microsoft.Web.WebView2.Core.CoreWebView2 sender,
        Microsoft.Web.WebView2.Core.CoreWebView2DOMContentLoadedEventArgs args)
    {
        try
        {
            // Pauses and mutes all video elements at once, again each second for ten tries, and
            // whenever the body's subtree gains children, so late-inserted or autoplaying videos
            // stay still.
            const string script = @"
            (function() {
                function pauseAllVideos() {
                const vids = document.querySelectorAll('video');
                vids.forEach(v => { v.pause(); v.muted = true; });
            }

            // 1. Try immediately
            pauseAllVideos();

            // 2. Retry every second for 10 seconds
            let tries = 0;
            const timer = setInterval(() => {
                pauseAllVideos();
                if (++tries >= 10) clearInterval(timer);
            }, 1000);

            // 3. Also watch dynamically added videos
            const obs = new MutationObserver(() => pauseAllVideos());
            obs.observe(document.body, { childList: true, subtree: true });
            })();
            ";

            await this.bannerWebView.ExecuteScriptAsync(script);
        }
        catch (Exception)
        {
        }
    }
}
