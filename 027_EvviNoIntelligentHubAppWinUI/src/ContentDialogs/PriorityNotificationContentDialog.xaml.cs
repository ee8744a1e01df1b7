/*
 * Shows a priority notification in a content dialog whose behavior comes from a view model
 * resolved in the constructor. The view model raises events that close the dialog for good, or
 * hide it and show it again, and each handler runs its work through the view model's UI
 * dispatcher. A second constructor sets up a user-input-only mode and does not hook Closing,
 * Loaded or Unloaded. On load, a banner video may be hosted in a WebView2 created on the
 * dispatcher queue, and it is torn down on unload or final close.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using Windows.Foundation;
using System;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Extensions;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Notification;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    public sealed partial class PriorityNotificationContentDialog : ContentDialog
    {
        /// <summary>
        /// Created lazily on the dispatcher queue when the banner is a video, and set back to null
        /// by UnloadBannerWebView, so null means no banner video is hosted.
        /// </summary>
        private WebView2? bannerWebView;
        /// <summary>
        /// Set on the first Loaded only, which separates the first load (banner plus analytics)
        /// from later loads that only rebuild the banner.
        /// </summary>
        private bool _bannerInitStarted;

        public IPriorityNotificationContentDialogViewModel ViewModel { get; private set; }

        public PriorityNotificationContentDialog(PriorityNotificationModel priorityNotificationModel, bool isHistoryNotification = false)
        {
            InitializeComponent();
            ViewModel = ViewModelResolver.AutowireViewModel<IPriorityNotificationContentDialogViewModel>(this);

            // Hooked so that the view model's DoNotClose flag can veto any close attempt.
            Closing += ContentDialogClosing;

            ViewModel.SetNotificationModel(priorityNotificationModel, isHistoryNotification);
            ViewModel.OnCloseDialog += OnCloseDialog;
            ViewModel.OnConfirmationHideDialog += OnTemporaryHide;
            ViewModel.OnConfirmationShowDialog += OnTemporaryShow;
            Loaded += PriorityNotificationContentDialog_Loaded;
            Unloaded += PriorityNotificationContentDialog_Unloaded;
        }

        /// <summary>
        /// Constructor used for user input only pn that has no dismiss or custom buttons
        /// During this we do not show the pn dialog itself as we only want the workflow where we need to show the toast with input field
        /// </summary>
        public PriorityNotificationContentDialog(string notificationId, ButtonActions buttonAction)
        {
            InitializeComponent();
            ViewModel = ViewModelResolver.AutowireViewModel<IPriorityNotificationContentDialogViewModel>(this);
            // In this mode Loaded, Unloaded and Closing are never subscribed, so no banner is
            // built, no load analytics are sent and DoNotClose is not consulted.
            ViewModel.SetUserInputOnlyMode(notificationId, buttonAction);
            ViewModel.OnCloseDialog += this.OnCloseDialog;
            ViewModel.OnConfirmationHideDialog += this.OnTemporaryHide;
            ViewModel.OnConfirmationShowDialog += OnTemporaryShow;
        }

        private void OnCloseDialog(object? sender, EventArgs e)
        {
            ViewModel.UiDispatcher.SafeAction(() =>
            {
                Hide();
                ViewModel.HandleCloseDialog();
                // Unsubscribing after the final close stops later view model events from hiding or
                // showing a dialog that has finished.
                ViewModel.OnCloseDialog -= OnCloseDialog;
                ViewModel.OnConfirmationHideDialog -= OnTemporaryHide;
                ViewModel.OnConfirmationShowDialog -= OnTemporaryShow;
                UnloadBannerWebView();
            });
        }

        /// <summary>
        /// A temporary hide keeps every subscription, so OnTemporaryShow can show this same
        /// instance again.
        /// </summary>
        private void OnTemporaryHide(object? sender, EventArgs e)
        {
            ViewModel.UiDispatcher.SafeAction(() =>
            {
                Hide();
            });
        }

        /// <summary>
        /// Showing the dialog again raises Loaded, which rebuilds the banner, because the Unloaded
        /// handler subscribes Loaded again.
        /// </summary>
        private async void OnTemporaryShow(object? sender, EventArgs e)
        {
            await ViewModel.UiDispatcher.SafeFuncAsync(async () =>
            {
                await ShowAsync();
            });
        }

        private void AttachmentItemClicked(object sender, ItemClickEventArgs e)
        {
            // A direct cast, unlike the pattern match in LinkItemClicked, so an item of another
            // type throws InvalidCastException here.
            var clickedItem = (NotificationAttachmentItemModel)e.ClickedItem;
            // The returned task is not awaited, so the click handler returns at once while the
            // view model works off the UI thread.
            Task.Run(() =>
            {
                return ViewModel.ClickAttachmentItem(clickedItem);
            });
        }

        private void LinkItemClicked(object sender, ItemClickEventArgs e)
        {
            if (e.ClickedItem is Link clickedItem)
            {
                Task.Run(() =>
                {
                    ViewModel.LaunchLinkCommand.Execute(clickedItem);
                });
            }
        }

        private async void EntitlementButtonClicked(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.DataContext is NewEntitlementContent entitlementContent && entitlementContent.IsAvailable)
            {
                try
                {
                    await ViewModel.NavigateToAppDetailAsync(entitlementContent.AppId);
                    // Hide runs only after navigation completes without throwing, so a failed
                    // navigation leaves the dialog open.
                    Hide();
                }
                catch (Exception)
                {
                }
            }
        }

        private void ContentDialogClosing(ContentDialog sender, ContentDialogClosingEventArgs args)
        {
            if (ViewModel.DoNotClose)
            {
                // Cancelling keeps the dialog open whatever triggered the close.
                args.Cancel = true;
            }
        }

        private void UserInputTextBox_BeforeTextChanging(TextBox sender, TextBoxBeforeTextChangingEventArgs args)
        {
            // Rejects the whole edit if any character of the resulting text is neither a letter, a
            // digit nor whitespace. For example, "ab 12" is accepted, while "ab-12" is refused and
            // the previous text stays.
            args.Cancel = args.NewText.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c));
        }

        private async Task TryInitializeBannerWebViewAsync()
        {
            try
            {
                // Banner properties exist only on the concrete view model, so any other
                // implementation skips the banner entirely.
                var vm = ViewModel as PriorityNotificationContentDialogViewModel;
                if (vm == null)
                    return;

                if (vm.IsBannerVideo && !string.IsNullOrEmpty(vm.BannerSourceUrl))
                {
                    // Lets this method await work queued on the dispatcher.
                    // RunContinuationsAsynchronously keeps the continuation after the await from
                    // running inline inside the dispatcher callback.
                    var queued = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    DispatcherQueue.TryEnqueue(() =>
                    {
                        try
                        {
                        // The first use creates and hosts the control. Later loads only change
                        // Source when the Uri's string form differs from the stored URL.
                        if (bannerWebView == null)
                        {
                            bannerWebView = new WebView2
                            {
                                Source = new Uri(vm.BannerSourceUrl),
                                HorizontalAlignment = HorizontalAlignment.Stretch,
                                VerticalAlignment = VerticalAlignment.Stretch
                            };

                            // Clearing first leaves the new WebView2 as the host's only child.
                            BannerVideoHost.Children.Clear();
                            BannerVideoHost.Children.Add(bannerWebView);
                        }
                        else if (bannerWebView.Source?.ToString() != vm.BannerSourceUrl)
                        {
                            bannerWebView.Source = new Uri(vm.BannerSourceUrl);
                        }
                            queued.SetResult(true);
                        }
                        catch (Exception ex)
                        {
                            queued.SetException(ex);
                        }
                    });
                    // An exception set inside the queued callback is rethrown here and reaches the
                    // outer catch, which unloads the banner.
                    await queued.Task;

                    if (bannerWebView != null)
                        await bannerWebView.EnsureCoreWebView2Async();
                }
                else
                {
                    // A banner that is not a video, or has no URL, removes any WebView2 hosted
                    // earlier.
                    UnloadBannerWebView();
                }
            }
            catch (Exception)
            {
                UnloadBannerWebView();
            }
        }

        private void PriorityNotificationContentDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            UnloadBannerWebView();
            // Removing before adding leaves exactly one subscription, whether or not the Loaded
            // handler already unsubscribed itself.
            Loaded -= PriorityNotificationContentDialog_Loaded;
            Loaded += PriorityNotificationContentDialog_Loaded;
        }

        private async void PriorityNotificationContentDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_bannerInitStarted)
            {
                _bannerInitStarted = true;
                // The flag makes the analytics event run once per instance. Unloaded subscribes
                // again, so a dialog shown again only rebuilds the banner it tore down.
                Loaded -= PriorityNotificationContentDialog_Loaded;

                try
                {
                    await TryInitializeBannerWebViewAsync();
                    // Sent only on the first load of this instance, after the banner attempt.
                    await ViewModel.SendLoadDialogEngagementAnalyticsAsync();
                }
                catch { }
            }
            else
            {
                Loaded -= PriorityNotificationContentDialog_Loaded;
                await TryInitializeBannerWebViewAsync();
            }
        }

        private void UnloadBannerWebView()
        {
            // Queued so that calls from any thread touch the visual tree on the UI thread; the
            // teardown runs after this method returns.
            DispatcherQueue.TryEnqueue(() =>
            {
                try
                {
                    // The extension method's return value becomes the control that is removed from
                    // the host and disposed.
                    bannerWebView = bannerWebView.UnloadBannerWebView();

                    BannerVideoHost?.Children.Remove(bannerWebView);
                    (bannerWebView as IDisposable)?.Dispose();
                    bannerWebView = null;
                }
                catch { }
            });
        }
    }
}
