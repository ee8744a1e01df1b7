/*
 * Shows a timed dialog telling the user the app will close for an upgrade. The constructor rejects
 * missing dependencies through Validator.ValidateObject. HandleAppUpgrade builds a
 * ContentMessageModel from two localized resource strings and passes it to the dialog service,
 * completing when ShowAsync completes.
 */
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    public class AppUpgradeService : IAppUpgradeService
    {
        public AppUpgradeService(IContentMessageDialogService dialogService, IResourceLoader resourceLoader)
        {
            Validator.ValidateObject(dialogService, nameof(dialogService));
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));

            DialogService = dialogService;
            ResourceLoader = resourceLoader;
        }

        private IContentMessageDialogService DialogService { get; }

        private IResourceLoader ResourceLoader { get; }

        /// <summary>
        /// Handles application upgrade.
        /// </summary>
        /// <returns>none.</returns>
        public async Task HandleAppUpgrade()
        {
            // Title and content come from resource keys, so the wording follows the loaded
            // resources. ShowTimer with TimeInSeconds = 10 puts a ten-second timer on the model,
            // and the dialog service decides how that timer is used.
            var contentMessageModel = new ContentMessageModel
            {
                Title = ResourceLoader.GetString("CloseAppForUpgradeTitle/Text"),
                Content = ResourceLoader.GetString("CloseAppForUpgradeContent/Text"),
                ShowTimer = true,
                TimeInSeconds = 10
            };
            await DialogService.ShowAsync(contentMessageModel);
        }
    }
}
