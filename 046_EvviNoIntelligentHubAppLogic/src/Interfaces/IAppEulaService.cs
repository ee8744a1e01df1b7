using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Tracks app EULAs pending for entitlements and exposes the dialogs for them.
    /// </summary>
    public interface IAppEulaService
    {
        /// <summary>
        /// Read-only, so callers cannot clear the pending state directly. Only accept or decline
        /// operations are meant to change it.
        /// </summary>
        bool IsEulaPending { get; }

        /// <summary>
        /// Settable, unlike IsEulaPending. Banner visibility can therefore differ from whether a
        /// EULA is pending.
        /// </summary>
        bool IsEulaUIBannerVisible { get; set; }

        /// <summary>
        /// Gets pending eula for all rejected entitlements
        /// </summary>
        /// <returns>list of eula for the entitlements pending with eula</returns>
        Task<IReadOnlyList<AppEulaInfo>> GetPendingEulasInfo();

        /// <summary>
        /// Takes web entitlement models and records any pending EULAs for them. Adding and updating
        /// share one call, so a repeat call with the same input updates rather than adds twice.
        /// </summary>
        Task AddOrUpdatePendingEulaAsync(IEnumerable<EntitlementWeb> entitlements);

        /// <summary>
        /// Accept the Eula
        /// </summary>
        /// <returns>returns true if accept was done.</returns>
        Task<bool> AcceptEulaAsync(string eulaUUID);

        /// <summary>
        /// Declines the Eula
        /// </summary>
        /// <returns>returns true if decline was done.</returns>
        Task<bool> DeclineEulaAsync(string eulaUUID);

        /// <summary>
        /// Show EULA Notification Dialog
        /// </summary>
        Task<ContentMessageDialogResult> ShowEulaNotificationDialogAsync();

        /// <summary>
        /// Accepts or Declines Eula Dialog
        /// </summary>
        Task<ContentMessageDialogResult> AcceptOrDeclineEulaDialogueAsync(AppEulaInfo appEulaInfo);

        /// <summary>
        /// Show Declines Terms of Use Dialog
        /// </summary>
        Task<ContentMessageDialogResult> ShowDeclineTermsOfUseDialogAsync(AppEulaInfo appEula);

        /// <summary>
        /// Shows Multiple Eula
        /// </summary>
        Task<AppEulaInfo> ShowMultipleEulaAsync(IEnumerable<AppEulaInfo> pendingEulas);

        /// <summary>
        /// Error message in pop while fetching Pending Eula.
        /// </summary>
        Task<ContentMessageDialogResult> ShowErroMessageWhileFetchingPendingEulas();

        /// <summary>
        /// Shows Error Message while accepting/ declining eula
        /// </summary>
        Task<ContentMessageDialogResult> ShowEulaActionErrorDialogAsync(bool isAcceptingTerms);
    }
}
