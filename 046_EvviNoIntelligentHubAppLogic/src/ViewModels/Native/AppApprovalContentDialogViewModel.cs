/*
 * Holds the entitlement shown in an app-approval dialog and sends it to the entitlement API as an
 * approval request. SetData must come before SetJustificationText, because the justification is
 * written into the held EntitlementTile. When the request returns null or throws, the messenger
 * sends an InfoBarNotifyEvent carrying the localized failure text, and a non-null result ends the
 * command silently.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;

    public class AppApprovalContentDialogViewModel : ObservableObject
    {
        private readonly IEntitlementApi entitlementApi;
        private readonly IMessenger messenger;
        private readonly IResourceLoader resourceLoader;

        private EntitlementTile entitlement;

        public AppApprovalContentDialogViewModel(IUIDispatcher uiDispatcher, IEntitlementApi entitlementApi, IMessenger messenger, IResourceLoader resourceLoader)
        {
            this.uiDispatcher = uiDispatcher;
            this.entitlementApi = entitlementApi;
            this.messenger = messenger;
            this.resourceLoader = resourceLoader;
        }

        public EntitlementTile Entitlement
        {
            get => entitlement;
            // Only the field is assigned, inside SafeAction; no property change is raised, so
            // bindings do not see a new tile.
            set =>
                uiDispatcher.SafeAction(
                    () =>
                        entitlement = value);
        }

        /// <summary>
        /// Each read creates a new AsyncRelayCommand.
        /// </summary>
        public ICommand SendForApprovalCommand => new AsyncRelayCommand(ExecuteSendForApprovalCommandAsync);

        private IUIDispatcher uiDispatcher { get; }

        public void SetData(EntitlementTile entitlement) => Entitlement = entitlement;

        /// <summary>
        /// Throws if SetData has not supplied a tile first, since Entitlement is then null.
        /// </summary>
        public void SetJustificationText(string text) => Entitlement.JustificationText = text;

        /// <summary>
        /// The API answers null when the request fails or gets no response; that, or an error
        /// such as a network failure, is shown to the user in the info bar.
        /// </summary>
        private async Task ExecuteSendForApprovalCommandAsync()
        {
            try
            {
                if (await entitlementApi.CreateAppApprovalRequestAsync(entitlement).ConfigureAwait(false) != null)
                {
                    return;
                }
            }
            catch (Exception)
            {
                // Falls through to the same message as a rejected request.
            }

            messenger.Send(new InfoBarNotifyEvent((resourceLoader.GetString("RequestFailed/Text"), true)));
        }
    }
}
