/*
 * Shows a pending app's EULA in a WebView2 and hands out the user's choice as an awaitable Task.
 * When the dialog loads, the caller-set AppEulaInfo goes to the view model. When the web view
 * loads, it starts its core. The CoreWebView2Initialized event then applies settings and renders
 * the EULA content as an HTML string. Each of the three button handlers hides the dialog and
 * completes the task once.
 */
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using Microsoft.UI.Xaml;
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    public sealed partial class PendingAppActionEulaDialog : ContentDialog
    {
        private TaskCompletionSource<ContentMessageDialogResult> TaskCompletion { get; set; } = new TaskCompletionSource<ContentMessageDialogResult>();

        public PendingAppActionEulaDialog()
        {
            this.InitializeComponent();

            //Autowire
            ViewModel = ViewModelResolver.AutowireViewModel<IPendingAppEulaDialogViewModel>(this);

            //Setup load
            this.Loaded += Root_Loaded;
        }

        /// <summary>
        /// This must be set before the dialog is shown, since both the Loaded handler and the web
        /// view setup read it.
        /// </summary>
        public AppEulaInfo AppEulaInfo { get; set; }

        public Task<ContentMessageDialogResult> Task => TaskCompletion.Task;

        public IPendingAppEulaDialogViewModel ViewModel { get; private set; }

        private void Root_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // Only the view model is null-checked; AppEulaInfo is passed on as it stands.
            ViewModel?.AddPendingAppEula(AppEulaInfo);
        }

        private void WebView_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // The returned task is not awaited; the work continues in the CoreWebView2Initialized
            // handler.
            PendingAppEulaContent.EnsureCoreWebView2Async();
        }

        private void WebView_CoreWebView2Initialized(Microsoft.UI.Xaml.Controls.WebView2 sender, Microsoft.UI.Xaml.Controls.CoreWebView2InitializedEventArgs args)
        {
            // Any exception here, such as one from a null AppEulaInfo or EulaDetail, is caught and
            // dropped. The dialog then stays up with an empty web view, and its buttons still
            // complete the task.
            try
            {
                // Settings are applied before navigating so they are in place when the EULA page
                // renders.
                sender.CoreWebView2.ApplyGobalSettiings();
                PendingAppEulaContent.NavigateToString(AppEulaInfo.EulaDetail.Content);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The corner button reports None, while the dialog's own close button reports Secondary,
        /// so callers can tell the two apart.
        /// </summary>
        private void CloseButton_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            this.Hide();
            TaskCompletion.TrySetResult(ContentMessageDialogResult.None);
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // TrySetResult lets only the first button pressed set the result.
            this.Hide();
            TaskCompletion.TrySetResult(ContentMessageDialogResult.Primary);
        }

        private void ContentDialog_CloseButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            this.Hide();
            TaskCompletion.TrySetResult(ContentMessageDialogResult.Secondary);
        }
    }
}
