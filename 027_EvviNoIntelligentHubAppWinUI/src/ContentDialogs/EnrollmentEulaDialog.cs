/*
 * Shows an enrollment end-user agreement in a modal dialog and reports how it was closed through
 * an awaitable task. On load, the view model receives the agreement content and device. The
 * embedded browser is then started, configured and given the agreement HTML as a string. The
 * primary button, the close button, a browser failure and any other dismissal all resolve the same
 * completion source, and TrySetResult keeps the first result, so later paths cannot overwrite it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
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
    public sealed partial class EnrollmentEulaDialog : ContentDialog
    {
        /// <summary>
        /// Created once with the instance and never replaced, so whatever result is set first is
        /// what Task yields for the life of this dialog.
        /// </summary>
        private TaskCompletionSource<ContentMessageDialogResult> TaskCompletion { get; set; }
          = new TaskCompletionSource<ContentMessageDialogResult>();

        public EnrollmentEulaDialog()
        {
            InitializeComponent();

            // The view model is resolved here, but it is only used once Loaded fires; the
            // null-conditional call there skips it if the resolver returned nothing.
            ViewModel = ViewModelResolver.AutowireViewModel<IEnrollmentEulaDialogViewModel>(this);

            Loaded += Root_Loaded;
        }

        public Task<ContentMessageDialogResult> Task => TaskCompletion.Task;

        public IEnrollmentEulaDialogViewModel ViewModel { get; private set; }

        public EnrollmentEulaContent? EulaContent { get; set; }
        public MyDeviceTile CurrentDevice { get; set; }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            // EulaContent and CurrentDevice are read only at this point, so callers must assign
            // them before the dialog is shown.
            ViewModel?.SetEulaContent(EulaContent, CurrentDevice);
        }

        [SuppressMessage("Async Void", "VSTHRD100:Avoid async void methods", Justification = "<Pending>")]
        private async void WebView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await EulaContentWebView.EnsureCoreWebView2Async();
            }
            catch (Exception)
            {
                // If the browser runtime cannot start, the dialog cannot show its terms, so it is
                // closed with None rather than left open with an empty page.
                TaskCompletion.TrySetResult(ContentMessageDialogResult.None);
                Hide();
            }
        }

        private void WebView_CoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
        {
            // A failed core initialization is treated like the catch in WebView_Loaded: the task
            // ends as None and the dialog closes.
            if (args.Exception is not null)
            {
                TaskCompletion.TrySetResult(ContentMessageDialogResult.None);
                Hide();
                return;
            }

            sender.CoreWebView2.ApplyGobalSettiings();
            // Missing content navigates to an empty document instead of passing null.
            EulaContentWebView.NavigateToString(EulaContent?.Content ?? string.Empty);
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            TaskCompletion.TrySetResult(ContentMessageDialogResult.Primary);
            Hide();
        }

        private void ContentDialog_CloseButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // The close button maps to Secondary rather than None, so the caller can tell an
            // explicit decline from a dismissal or a browser failure.
            TaskCompletion.TrySetResult(ContentMessageDialogResult.Secondary);
            Hide();
        }

        /// <summary>
        /// The Closing event also fires when the dialog is dismissed with Escape or closed by the
        /// system, so any close that no button handler already resolved completes the task as
        /// None and the awaiting caller never hangs.
        /// </summary>
        private void ContentDialog_Closing(ContentDialog sender, ContentDialogClosingEventArgs args)
        {
            if (!TaskCompletion.Task.IsCompleted)
            {
                TaskCompletion.TrySetResult(ContentMessageDialogResult.None);
            }
        }
    }
}
