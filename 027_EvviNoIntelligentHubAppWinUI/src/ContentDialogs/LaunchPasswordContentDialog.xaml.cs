/*
 * Builds a sign-in dialog for one entitlement and launch client. It takes captions from the
 * service provider's resource loader and autowires its view model. The view model closes the
 * dialog by raising OnCloseDialog, which hides it through the view model's UI dispatcher.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    public sealed partial class LaunchPasswordContentDialog : ContentDialog
    {
        public LaunchPasswordContentDialog(Entitlement entitlement, string launchClient)
        {
            this.InitializeComponent();
            // The built-in buttons show only with a caption; they run the bound SignInCommand and CloseCommand.
            var resourceLoader = ViewModelResolver.ServiceProvider.GetService<IResourceLoader>();
            this.PrimaryButtonText = resourceLoader.GetString("UEMLogin");
            this.CloseButtonText = resourceLoader.GetString("Cancel/Content");
            ViewModel = ViewModelResolver.AutowireViewModel<Logic.ViewModels.Native.ILaunchPasswordContentDialogViewModel>(this);

            // Subscribing before SetData means a close request raised while the data is being set
            // is still handled.
            ViewModel.OnCloseDialog += OnCloseDialog;
            ViewModel.SetData(entitlement, launchClient);
        }


        public Logic.ViewModels.Native.ILaunchPasswordContentDialogViewModel ViewModel { get; private set; }

        private void OnCloseDialog(object sender, EventArgs e)
        {
            // Hide goes through the view model's dispatcher rather than being called directly, so
            // the event need not arrive on the UI thread.
            ViewModel.UiDispatcher.SafeAction(() => { this.Hide(); });
        }
    }
}
