using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Helper;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    /// <summary>
    /// View Recovery Key popup.
    /// </summary>
    public sealed partial class ViewRecoveryKeyContentDialog : Microsoft.UI.Xaml.Controls.ContentDialog
    {
        /// <summary>
        /// The device UDID.
        /// </summary>
        private readonly string deviceUdid;

        /// <summary>
        /// Gets content dialog task.
        /// </summary>
        public Task<bool> Task
        {
            get
            {
                return TaskCompletion.Task;
            }
        }

        private TaskCompletionSource<bool> TaskCompletion { get; set; } = new TaskCompletionSource<bool>();

        /// <summary>
        /// View Recovery Key Content Dialog ViewModel.
        /// </summary>
        private ViewRecoveryKeyContentDialogViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewRecoveryKeyContentDialog" /> class.
        /// </summary>
        /// <param name="deviceUdid">The device UDID.</param>
        public ViewRecoveryKeyContentDialog(string deviceUdid)
        {
            // The UDID is kept so the Loaded handler can pass it to the load call.
            this.deviceUdid = deviceUdid;
            this.InitializeComponent();
            // The built-in close button shows only with a caption; it runs the bound CloseCommand.
            this.CloseButtonText = ViewModelResolver.ServiceProvider.GetService<IResourceLoader>().GetString("Close/Content");
            viewModel = ViewModelResolver.AutowireViewModel<ViewRecoveryKeyContentDialogViewModel>(this);
            this.Loaded += Root_Loaded;
            // SetData runs in the constructor, before Loaded starts the security details load.
            viewModel?.SetData(deviceUdid);
            viewModel.OnCloseDialog += this.OnCloseDialog;
        }

        /// <summary>
        /// It will hide the popup after processing is done.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void OnCloseDialog(object sender, EventArgs e)
        {
            viewModel?.UiDispatcher.SafeAction(() =>
            {
                this.Hide();
                TaskCompletion.TrySetResult(true);
            });
        }

        private void Root_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // The load is started but not awaited, so this handler returns at once and the
                // result is not observed here.
                _ = viewModel.LoadSecurityDetailsDataAsync(deviceUdid).ConfigureAwait(false);
            }
        }
    }
}
