using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    /// <summary>
    /// Thinapp package  details popup
    /// </summary>
    public sealed partial class ThinappPackageContentDialog : Microsoft.UI.Xaml.Controls.ContentDialog
    {
        /// <summary>
        /// Gets content dialog task.
        /// </summary>
        public Task<bool> ContentDialogTask
        {
            get
            {
                return TaskCompletion.Task;
            }
        }

        /// <summary>
        /// A TaskCompletionSource can complete only once, so each dialog instance signals a single
        /// close. Completing it again through TrySetResult is a no-op.
        /// </summary>
        private TaskCompletionSource<bool> TaskCompletion { get; set; } = new TaskCompletionSource<bool>();

        private IThinappPackageContentDialogViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThinappPackageContentDialog" /> class.
        /// </summary>
        public ThinappPackageContentDialog(Entitlement entitlement)
        {
            this.InitializeComponent();
            // The built-in buttons show only with a caption; they run the bound FavoriteAllCommand and CloseCommand.
            var resourceLoader = ViewModelResolver.ServiceProvider.GetService<IResourceLoader>();
            this.PrimaryButtonText = string.Format(resourceLoader.GetString("AddToFavoritesWithAppName/Text"), entitlement.Name);
            this.CloseButtonText = resourceLoader.GetString("Close/Content");
            viewModel = ViewModelResolver.AutowireViewModel<IThinappPackageContentDialogViewModel>(this);
            // Subscribed before SetEntitlement and before the Loaded handler, so a close raised by
            // the view model during setup or loading still reaches this dialog.
            viewModel.OnCloseDialog += this.OnCloseDialog;
            viewModel.SetEntitlement(entitlement);
            
            // Package data is loaded only once the dialog is in the visual tree, after the
            // entitlement has been set.
            this.Loaded += Root_Loaded;
        }
       
        private void Root_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            viewModel?.LoadThinappsInPackageData();
        }

        /// <summary>
        /// It will hide the popup after processing is done.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void OnCloseDialog(object sender, EventArgs e)
        {
            // Hide runs through the view model's UI dispatcher, whatever thread raises the close
            // event.
            viewModel.UiDispatcher.SafeAction(() =>
            {
                this.Hide();
                this.HandleCloseDialog();
                // Unsubscribing releases the view model's reference to this dialog and stops a
                // later close event from hiding it again.
                viewModel.OnCloseDialog -= this.OnCloseDialog;
            });
        }

        /// <summary>
        /// Custom close dialog for tasks awaiting the completion of the closure.
        /// </summary>
        public void HandleCloseDialog()
        {
            // TrySetResult is used because a second close must not throw.
            TaskCompletion.TrySetResult(true);
        }

        /// <summary>
        /// Event Handler For AppLaunchClicked in AppTileItem.
        /// </summary>
        /// <param name="sender">The Sender.</param>
        /// <param name="e">EntitlementTile.</param>
        private void AppTileItem_AppLaunchClicked(object sender, EntitlementTile e)
        {
            viewModel.OnAppLaunchClicked(e);
        }

        /// <summary>
        /// Event Handler For ToggleFavoriteClicked in AppTileItem.
        /// </summary>
        /// <param name="sender">The Sender.</param>
        /// <param name="e">EntitlementTile.</param>
        private void AppTileItem_ToggleFavoriteClicked(object sender, EntitlementTile e)
        {
            viewModel.OnToggleFavoriteClicked(e);
        }

        /// <summary>
        /// Event Handler For GoToAppDetailClicked in AppTileItem.
        /// </summary>
        /// <param name="sender">The Sender.</param>
        /// <param name="e">EntitlementTile.</param>
        private void AppTileItem_GoToAppDetailClicked(object sender, EntitlementTile e)
        {
            viewModel.OnGoToAppDetailClicked(e);
        }
    }
}
