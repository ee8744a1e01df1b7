/*
 * Declares the dialogs shown around app install actions and app license agreements. Every call
 * returns a ContentMessageDialogResult except the multiple-agreement dialog, which returns one
 * AppEulaInfo.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IAppActionDialogService
    {
        /// <summary>
        /// The flag tells the dialog whether it is shown for an install rather than for another
        /// action on the tile.
        /// </summary>
        Task<ContentMessageDialogResult> ShowAsync(EntitlementTile entitlementTile, bool isInstallDialog);

        Task<ContentMessageDialogResult> ShowAsync(string eulaMessage);

        Task<ContentMessageDialogResult> ShowEulaNotificationDialogAsync();

        Task<ContentMessageDialogResult> AcceptOrDeclineEulaDialogAsync(AppEulaInfo appEulaInfo);

        Task<ContentMessageDialogResult> ShowDeclineTermsOfUseDialogAsync(AppEulaInfo appEula);

        /// <summary>
        /// Takes the pending agreements and hands back one AppEulaInfo as the dialog's result.
        /// </summary>
        Task<AppEulaInfo> ShowMultipleEulaAsync(IEnumerable<AppEulaInfo> pendingEulas);

        Task<ContentMessageDialogResult> ShowErroMessageWhileFetchingPendingEulas();

        /// <summary>
        /// The flag tells whether the failed action was accepting the terms rather than declining
        /// them.
        /// </summary>
        Task<ContentMessageDialogResult> ShowEulaActionErrorDialogAsync(bool isAcceptingTerms);
    }
}
