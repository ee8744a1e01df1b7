#pragma warning disable 1591

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    public sealed partial class AppActionDialog : global::Microsoft.UI.Xaml.Controls.ContentDialog
    {
        public string AppName { get; set; }
        public string AppSize { get; set; }
        public bool IsInstall { get; set; }

        private System.Threading.Tasks.TaskCompletionSource<Modules.Infra.Contract.Enums.ContentMessageDialogResult> TaskCompletion { get; set; } = new System.Threading.Tasks.TaskCompletionSource<Modules.Infra.Contract.Enums.ContentMessageDialogResult>();

        public AppActionDialog()
        {
            this.InitializeComponent();
        }
        public System.Threading.Tasks.Task<Modules.Infra.Contract.Enums.ContentMessageDialogResult> Task => TaskCompletion.Task;

        private void ContentDialog_PrimaryButtonClick(Microsoft.UI.Xaml.Controls.ContentDialog sender, Microsoft.UI.Xaml.Controls.ContentDialogButtonClickEventArgs args)
        {
            Hide();
            TaskCompletion.TrySetResult(Modules.Infra.Contract.Enums.ContentMessageDialogResult.Primary);
        }

        private void ContentDialog_CloseButtonClick(Microsoft.UI.Xaml.Controls.ContentDialog sender, Microsoft.UI.Xaml.Controls.ContentDialogButtonClickEventArgs args)
        {
            Hide();
            TaskCompletion.TrySetResult(Modules.Infra.Contract.Enums.ContentMessageDialogResult.Secondary);
        }
    }
}

#pragma warning restore 1591
