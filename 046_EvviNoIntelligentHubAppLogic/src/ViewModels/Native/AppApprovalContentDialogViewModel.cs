using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    using System.Windows.Input;

    /// <summary>
    /// Holds the entitlement being requested and sends the approval request with the user's
    /// justification.
    /// </summary>
    public class AppApprovalContentDialogViewModel : ObservableObject
    {
        private readonly IEntitlementApi entitlementApi;

        private EntitlementTile entitlement;

        public AppApprovalContentDialogViewModel(IUIDispatcher uiDispatcher, IEntitlementApi entitlementApi)
        {
            this.uiDispatcher = uiDispatcher;
            this.entitlementApi = entitlementApi;
        }

        public EntitlementTile Entitlement
        {
            get => entitlement;
            // Assigns the backing field directly and raises no change notification.
            set =>
                uiDispatcher.SafeAction(
                    () =>
                        entitlement = value);
        }

        public ICommand SendForApprovalCommand => new RelayCommand(ExecuteSendForApprovalCommand);

        private IUIDispatcher uiDispatcher { get; }

        public void SetData(EntitlementTile entitlement) => Entitlement = entitlement;

        /// <summary>
        /// Writes onto the entitlement itself; it throws if SetData has not been called first.
        /// </summary>
        public void SetJustificationText(string text) => Entitlement.JustificationText = text;

        /// <summary>
        /// The returned task is discarded, so completion and errors are not observed here.
        /// </summary>
        private void ExecuteSendForApprovalCommand() => entitlementApi.CreateAppApprovalRequestAsync(entitlement);
    }
}
