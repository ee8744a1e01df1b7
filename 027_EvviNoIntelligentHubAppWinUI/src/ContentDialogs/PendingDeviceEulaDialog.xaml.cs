using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    /// <summary>
    /// Asks the user to accept a device licence that is still pending for the given device; Task
    /// completes with Primary (accept), Secondary (decline) or None (closed otherwise).
    /// </summary>
    public sealed partial class PendingDeviceEulaDialog : ContentDialog
    {
        private TaskCompletionSource<ContentMessageDialogResult> TaskCompletion { get; } = new TaskCompletionSource<ContentMessageDialogResult>();

        public PendingDeviceEulaDialog(EnrollmentEulaContent eulaContent, MyDeviceTile affectedDevice)
        {
            InitializeComponent();
            ViewModel = ViewModelResolver.AutowireViewModel<IPendingDeviceEulaDialogViewModel>(this);
            ViewModel.SetEulaContent(eulaContent, affectedDevice);
        }

        public Task<ContentMessageDialogResult> Task => TaskCompletion.Task;

        private IPendingDeviceEulaDialogViewModel ViewModel { get; }

        [SuppressMessage("Async Void", "VSTHRD100:Avoid async void methods", Justification = "<Pending>")]
        private async void WebView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await PendingDeviceEulaContent.EnsureCoreWebView2Async();
            }
            catch (Exception)
            {
                TaskCompletion.TrySetResult(ContentMessageDialogResult.None);
                Hide();
            }
        }

        private void WebView_CoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
        {
            if (args.Exception is not null)
            {
                TaskCompletion.TrySetResult(ContentMessageDialogResult.None);
                Hide();
                return;
            }

            sender.CoreWebView2.ApplyGobalSettiings();
            PendingDeviceEulaContent.NavigateToString(ViewModel.EulaContent?.Content ?? string.Empty);
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            TaskCompletion.TrySetResult(ContentMessageDialogResult.Primary);
            Hide();
        }

        private void ContentDialog_CloseButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            TaskCompletion.TrySetResult(ContentMessageDialogResult.Secondary);
            Hide();
        }

        private void ContentDialog_Closing(ContentDialog sender, ContentDialogClosingEventArgs args)
        {
            TaskCompletion.TrySetResult(ContentMessageDialogResult.None);
        }
    }
}
