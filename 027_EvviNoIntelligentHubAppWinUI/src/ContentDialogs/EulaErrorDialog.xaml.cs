/*
 * Hands out the dialog's result as an awaitable Task: each button handler hides the dialog and
 * completes the same TaskCompletionSource, with the primary button giving Primary and the close
 * button giving None.
 */
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    public sealed partial class EulaErrorDialog : ContentDialog
    {
        /// <summary>
        /// Created once per dialog and never reset, so one instance answers a single time;
        /// TrySetResult ignores any later click.
        /// </summary>
        private TaskCompletionSource<ContentMessageDialogResult> TaskCompletion { get; set; } = new TaskCompletionSource<ContentMessageDialogResult>();

        public EulaErrorDialog()
        {
            this.InitializeComponent();
        }


        public Task<ContentMessageDialogResult> Task => TaskCompletion.Task;

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            this.Hide();
            TaskCompletion.TrySetResult(ContentMessageDialogResult.Primary);
        }

        private void CloseButton_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            this.Hide();
            TaskCompletion.TrySetResult(ContentMessageDialogResult.None);
        }
    }
}
