using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services;

/// <summary>
/// UAP implementation of <see cref="IAppApprovalDialogService"/>.
/// </summary>
public class AppApprovalDialogService : IAppApprovalDialogService
{
    private readonly IUIDispatcher uiDispatcher;
    private readonly IGenericDialogQueueService genericDialogQueueService;
    private readonly IResourceLoader resourceLoader;

    /// <summary>
    /// Initializes a new instance of the <see cref="AppApprovalDialogService"/> class.
    /// </summary>
    /// <param name="dispatcher">The dispatcher.</param>
    /// <param name="genericDialogQueueService">The generic dialog queue service.</param>
    /// <param name="resourceLoader">The resource loader.</param>
    public AppApprovalDialogService(IUIDispatcher dispatcher, IGenericDialogQueueService genericDialogQueueService, IResourceLoader resourceLoader)
    {
        uiDispatcher = dispatcher;
        this.genericDialogQueueService = genericDialogQueueService;
        this.resourceLoader = resourceLoader;
    }

    /// <summary>
    /// Shows an app action dialog using modern APIs to get apps approval.
    /// </summary>
    /// <param name="entitlement">EntitlementTile that contains entitlment information.</param>
    /// <returns>The button clicked by the user to close the dialog.</returns>
    public async Task<ContentMessageDialogResult> ShowAsync(EntitlementTile entitlement)
    {
        // The dialog is created and enqueued on the UI thread; the outer Task finishes on
        // queueing, and the inner Task finishes on the user's choice.
        var asyncOperation = new TaskCompletionSource<Task<ContentMessageDialogResult>>();
        await uiDispatcher.SafeActionAsync(() =>
        {
            // The dialog takes the entitlement itself as well as its name, so entitlement must not
            // be null.
            var appActionDialog = new AppApprovalDialog(entitlement)
            {
                AppName = entitlement.Name,
                PrimaryButtonText = resourceLoader.GetLocalizedString("Submit/Content"),
                CloseButtonText = resourceLoader.GetLocalizedString("Cancel/Content"),
            };

            // Enqueue dialog to ensure it gets displayed after the scenario card opened dialog is closed.
            // A call to Window.Content will close all the open dialogs.
            genericDialogQueueService.EnqueueDialog(appActionDialog);
            // Completing the source here, inside the UI action, is what lets the caller's outer
            // await finish; if the action throws first, the caller waits forever.
            asyncOperation.SetResult(appActionDialog.Task);
        }).ConfigureAwait(false);

        // Returns the close button's result when the user cancels, and Primary when the user
        // submits.
        return await await asyncOperation.Task;
    }
}
