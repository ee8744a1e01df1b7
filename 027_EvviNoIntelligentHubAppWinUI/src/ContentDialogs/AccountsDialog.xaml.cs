using EvviNo.IntelligentHub.App.Logic.ViewModels.Support;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    /// <summary>
    /// Content dialog that shows the account information.
    /// </summary>
    public sealed partial class AccountsDialog : ContentDialog
    {
        private AccountsDialogViewModel viewModel;
        public AccountsDialog()
        {
            this.InitializeComponent();
            viewModel = ViewModelResolver.AutowireViewModel<AccountsDialogViewModel>(this);
            // The built-in close button shows only with a caption; it runs the bound CloseCommand.
            this.CloseButtonText = viewModel.ResourceLoader.GetString("Close/Content");
            // The handler is removed in CloseDialog, so it only fires for the first close request.
            viewModel.OnCloseDialog += CloseDialog;
        }

        private void CloseDialog(object sender, EventArgs e)
        {
            // The close event may be raised off the UI thread; Hide must run on the dispatcher.
            viewModel.UiDispatcher.SafeAction(() =>
            {
                this.Hide();
                viewModel.OnCloseDialog -= CloseDialog;

            });
        }
    }
}
