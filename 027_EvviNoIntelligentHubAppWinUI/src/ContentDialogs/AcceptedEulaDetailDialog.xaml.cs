/*
 * Shows accepted EULA content in a WebView2 inside a dialog and reports the outcome through Task.
 * The constructor hands the content to the view model, the Loaded handler starts core
 * initialization, and the CoreWebView2Initialized handler applies settings and navigates to the
 * content string. Each failure path completes Task with false and hides the dialog, while the
 * close button completes it with true.
 */
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Threading.Tasks;
using Windows.System;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    /// <summary>
    /// Content dialog that shows the content of an accepted EULA in a web view.
    /// </summary>
    public sealed partial class AcceptedEulaDetailDialog : ContentDialog
    {
        /// <summary>
        /// TrySetResult is used everywhere, so only the first outcome sticks; a later call returns
        /// false and leaves the result unchanged.
        /// </summary>
        private TaskCompletionSource<bool> TaskCompletion { get; } = new TaskCompletionSource<bool>();
        public Task<bool> Task => TaskCompletion.Task;
        private IAcceptedEulaDetailDialogViewModel ViewModel { get; set; }

        public AcceptedEulaDetailDialog(EnrollmentEulaContent eulaContent, string deviceFriendlyName)
        {
            InitializeComponent();
            // Set view model
            this.ViewModel = ViewModelResolver.AutowireViewModel<IAcceptedEulaDetailDialogViewModel>(this);
            this.ViewModel.SetEulaContent(eulaContent, deviceFriendlyName);
        }

        /// <summary>
        /// Because this handler is async void, any exception must be caught here; a failed
        /// initialization resolves the dialog as false instead of escaping the handler.
        /// </summary>
        private async void Root_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await EulaContentWebView.EnsureCoreWebView2Async();
            }
            catch (Exception)
            {
                TaskCompletion.TrySetResult(false);
                this.Hide();
            }
        }

        private void WebView_CoreWebView2Initialized(Microsoft.UI.Xaml.Controls.WebView2 sender, Microsoft.UI.Xaml.Controls.CoreWebView2InitializedEventArgs args)
        {
            // Initialization errors can also arrive through the event arguments, so the same
            // false-and-hide path is taken.
            if (args.Exception != null)
            {
                TaskCompletion.TrySetResult(false);
                this.Hide();
                return;
            }

            sender.CoreWebView2.ApplyGobalSettiings();

            // A null view model, EulaContent or Content each lead to the failure branch.
            var eulaContent = this.ViewModel?.EulaContent?.Content;
            if (eulaContent is not null)
            {
                this.EulaContentWebView.NavigateToString(eulaContent);
            }
            else
            {
                TaskCompletion.TrySetResult(false);
                this.Hide();
            }
        }

        private void CloseButton_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            TaskCompletion.TrySetResult(true);
            this.Hide();
        }
    }
}
