using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services;

/// <summary>
/// UAP implementation of <see cref="IAppActionDialogService"/>.
/// </summary>
public class AppActionDialogService : IAppActionDialogService
{
    private readonly IUIDispatcher uiDispatcher;
    private readonly IGenericDialogQueueService genericDialogQueueService;
    private readonly IContentMessageDialogService contentMessageDialogService;
    private readonly IResourceLoader resourceLoader;
    private readonly ILogger<IAppActionDialogService> logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="AppActionDialogService"/> class.
    /// </summary>
    /// <param name="dispatcher"></param>
    /// <param name="genericDialogQueueService"></param>
    /// <param name="resourceLoader"></param>
    /// <param name="contentMessageDialogService"></param>
    /// <param name="logger"></param>
    public AppActionDialogService(IUIDispatcher dispatcher, IGenericDialogQueueService genericDialogQueueService, IResourceLoader resourceLoader, IContentMessageDialogService contentMessageDialogService, ILogger<AppActionDialogService> logger)
    {
        uiDispatcher = dispatcher;
        this.genericDialogQueueService = genericDialogQueueService;
        this.resourceLoader = resourceLoader;
        this.contentMessageDialogService = contentMessageDialogService;
        this.logger = logger;
    }

    /// <summary>
    /// Shows an app action dialog using modern APIs.
    /// </summary>
    /// <param name="entitlementTile"> E.g. app to install or uninstall. </param>
    /// <param name="isInstallDialog">If the user is installing an app or not.</param>
    /// <returns>The button clicked by the user to close the dialog.</returns>
    public async Task<ContentMessageDialogResult> ShowAsync(EntitlementTile entitlementTile, bool isInstallDialog)
    {
        // The dialog is built and enqueued on the UI thread, so its Task is passed out through
        // this source; the outer Task completes once the dialog is queued, and the inner Task
        // completes when the user closes it.
        var asyncOperation = new TaskCompletionSource<Task<ContentMessageDialogResult>>();
        await uiDispatcher.SafeActionAsync(() =>
        {
            // Size text comes from GetAppSize, so the unit shown is the AppSizeUnit name, not the
            // raw unit string.
            var appActionDialog = new AppActionDialog
            {
                AppName = entitlementTile.Name,
                AppSize = GetAppSize(entitlementTile.Size),
                IsInstall = isInstallDialog,
                PrimaryButtonText = isInstallDialog ? resourceLoader.GetString("Install/Content") : resourceLoader.GetString("Uninstall/Content"),
                CloseButtonText = resourceLoader.GetString("Cancel/Content")
            };

            // Enqueue dialog to ensure it gets displayed after the scenario card opened dialog is closed.
            // A call to Window.Content will close all the open dialogs.
            genericDialogQueueService.EnqueueDialog(appActionDialog);
            asyncOperation.SetResult(appActionDialog.Task);
        });

        // The first await yields the dialog's Task once it is queued, and the second waits for the
        // button the user pressed. If SafeActionAsync never runs the action, the outer Task is
        // never completed and this call does not return.
        return await await asyncOperation.Task;
    }

    /// <summary>
    /// Shows a Eula dialog using modern APIs.
    /// </summary>
    /// <param name="eulaMessage"> E.g. app to accept the eula or not</param>
    /// <returns>The button clicked by the user to close the dialog.</returns>
    public async Task<ContentMessageDialogResult> ShowAsync(string eulaMessage)
    {
        // Same two-stage handshake as the install dialog: queue on the UI thread, then wait for
        // the user's choice.
        var asyncOperation = new TaskCompletionSource<Task<ContentMessageDialogResult>>();
        await uiDispatcher.SafeActionAsync(() =>
        {
            var appActionDialog = new AppActionEulaDialog
            {
                EulaMessage = eulaMessage,
                PrimaryButtonText = resourceLoader.GetString("Accept"),
                CloseButtonText = resourceLoader.GetString("Cancel/Content")
            };

            // Enqueue dialog to ensure it gets displayed after the scenario card opened dialog is closed.
            // A call to Window.Content will close all the open dialogs.
            genericDialogQueueService.EnqueueDialog(appActionDialog);
            asyncOperation.SetResult(appActionDialog.Task);
        });

        return await await asyncOperation.Task;
    }

    /// <summary>
    /// Shows a dialog that asks user for the review or not now option.
    /// </summary>
    /// <returns> Returns Primary when the user presses review button.</returns>
    public async Task<ContentMessageDialogResult> ShowEulaNotificationDialogAsync()
    {
        // ConfigureAwait(false) means the continuation after queueing may run off the UI thread;
        // only the dialog's Task is touched there, not UI objects.
        var asyncOperation = new TaskCompletionSource<Task<ContentMessageDialogResult>>();
        await uiDispatcher.SafeActionAsync(() =>
        {
            var appActionDialog = new AppEulaContentDialog
            {
                CloseButtonText = resourceLoader.GetString("NotNow/Content"),
                PrimaryButtonText = resourceLoader.GetString("Review/Content"),
            };

            // Enqueue dialog to ensure it gets displayed after the scenario card opened dialog is closed.
            // A call to Window.Content will close all the open dialogs.
            genericDialogQueueService.EnqueueDialog(appActionDialog);
            asyncOperation.SetResult(appActionDialog.Task);
        }).ConfigureAwait(false);

        return await await asyncOperation.Task;
    }

    /// <summary>
    /// Shows a ContentDialog that asks users for an acceptance of a given eula.
    /// </summary>
    /// <param name="appEulaInfo"> Eula to be accepted or declined.</param>
    /// <returns>Return Primary or Cancel to accept or decline the eula.</returns>
    public async Task<ContentMessageDialogResult> AcceptOrDeclineEulaDialogAsync(AppEulaInfo appEulaInfo)
    {
        // Accept maps to Primary and Decline to the close button, so callers treat any non-Primary
        // result as a decline.
        var asyncOperation = new TaskCompletionSource<Task<ContentMessageDialogResult>>();
        await uiDispatcher.SafeActionAsync(() =>
        {
            var appActionDialog = new PendingAppActionEulaDialog
            {
                AppEulaInfo = appEulaInfo,
                PrimaryButtonText = resourceLoader.GetString("Accept"),
                CloseButtonText = resourceLoader.GetString("Decline/Content")
            };

            // Enqueue dialog to ensure it gets displayed after the scenario card opened dialog is closed.
            // A call to Window.Content will close all the open dialogs.
            genericDialogQueueService.EnqueueDialog(appActionDialog);
            asyncOperation.SetResult(appActionDialog.Task);
        }).ConfigureAwait(false);

        return await await asyncOperation.Task;
    }

    /// <summary>
    /// Show alert to the user in Eula page when trying to uninstall an app with pending eula.
    /// </summary>
    /// <param name="appEula"></param>
    /// <returns>Returns if the user has chosen to proceed or cancel.</returns>
    public async Task<ContentMessageDialogResult> ShowDeclineTermsOfUseDialogAsync(AppEulaInfo appEula)
    {
        // With more than one entitlement, or with appEula or its list null, the resource key
        // itself is passed as Content and is not localized here.
        var eulaContent = "DeclineMultipleEulaContent/Content";
        // The null-conditional yields null for a null appEula, so the comparison is false and the
        // multiple-EULA text is kept.
        if (appEula?.Entitlements.Count == 1)
        {
            // The single-EULA text is a format string with one placeholder, filled with the only
            // entitlement's name.
            eulaContent = string.Format(resourceLoader.GetLocalizedString("DeclineSingleEulaContent/Content"), appEula.Entitlements[0].name);
        }

        var contentMessageModel = new ContentMessageModel
        {
            PrimaryButtonText = resourceLoader.GetString("Decline/Content"),
            SecondaryButtonText = resourceLoader.GetString("Cancel/Content"),
            Title = resourceLoader.GetLocalizedString("DeclineEula"),
            Content = eulaContent
        };

        return await contentMessageDialogService
            .ShowAsync(contentMessageModel)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Show multiple pending eula.
    /// </summary>
    /// <param name="pendingEulas"></param>
    /// <returns>Return eula information which user has chosen to review.</returns>
    public async Task<AppEulaInfo> ShowMultipleEulaAsync(IEnumerable<AppEulaInfo> pendingEulas)
    {
        // The dialog is assigned inside the UI-thread lambda and read afterwards, so it is
        // declared outside the closure.
        AppMultipleEulaDialog dialog;
        var asyncOperation = new TaskCompletionSource<Task<ContentMessageDialogResult>>();
        try
        {
            dialog = null;
            await uiDispatcher.SafeActionAsync(() =>
            {
                dialog = new AppMultipleEulaDialog(pendingEulas);
                genericDialogQueueService.EnqueueDialog(dialog);
                asyncOperation.SetResult(dialog.Task);
            }).ConfigureAwait(false);

            // Only a Primary result with a selected EULA returns a value; cancel, no selection and
            // any exception all give null.
            if (await await asyncOperation.Task == ContentMessageDialogResult.Primary)
            {
                if (dialog?.SelectedEula != null)
                {
                    return dialog.SelectedEula;
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so callers see the same null as a cancel.
            logger.LogError(ex, "Error showing multiple EULA dialog");
        }

        return null;
    }

    /// <summary>
    /// Show error dialog while fetching pending eulas.
    /// </summary>
    /// <returns> Returns Primary if retry button is pressed.</returns>
    public async Task<ContentMessageDialogResult> ShowErroMessageWhileFetchingPendingEulas()
    {
        // The dialog has only a primary Retry button, so Primary means retry and any other result
        // means the dialog was dismissed.
        var asyncOperation = new TaskCompletionSource<Task<ContentMessageDialogResult>>();
        await uiDispatcher.SafeActionAsync(() =>
        {
            var appActionDialog = new EulaErrorDialog
            {
                PrimaryButtonText = resourceLoader.GetString("Retry/Content"),
            };

            // Enqueue dialog to ensure it gets displayed after the scenario card opened dialog is closed.
            // A call to Window.Content will close all the open dialogs.
            genericDialogQueueService.EnqueueDialog(appActionDialog);
            asyncOperation.SetResult(appActionDialog.Task);
        }).ConfigureAwait(false);

        return await await asyncOperation.Task;
    }

    /// <summary>
    /// Show alert to the user when trying to accept or decline eula.
    /// </summary>
    /// <param name="isAcceptingTerms"></param>
    /// <returns>The button clicked by the user to close the dialog.</returns>
    public async Task<ContentMessageDialogResult> ShowEulaActionErrorDialogAsync(bool isAcceptingTerms)
    {
        // Content and title are resource keys passed as is; only the Okay button text is looked up
        // here.
        var eulaContent = "ErrorAppEulaAlertContent/Text";
        var eulaActionType = "ErrorAppEulaAlertDeclineTitle/Text";
        if (isAcceptingTerms)
        {
            eulaActionType = "ErrorAppEulaAlertAcceptTitle/Text";
        }

        var contentMessageModel = new ContentMessageModel
        {
            PrimaryButtonText = resourceLoader.GetString("Okay/Content"),
            Title = eulaActionType,
            Content = eulaContent
        };

        return await contentMessageDialogService.ShowAsync(contentMessageModel).ConfigureAwait(false);
    }

    /// <summary>
    /// Formats the size with two decimals and the unit name, for example 1.50 MB. If the unit
    /// string does not parse, result keeps the enum's default value.
    /// </summary>
    private string GetAppSize(long size)
    {
        var unit = size.GetAppSize();
        Enum.TryParse(unit.Item2, out AppSizeUnit result);
        return $"{unit.Item1.ToString("0.00")} {result}";
    }
}
