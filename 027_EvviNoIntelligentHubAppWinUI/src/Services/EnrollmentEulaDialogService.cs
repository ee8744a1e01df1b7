/*
 * Shows the enrollment EULA dialog and the EULA error dialog through the shared dialog queue, and
 * returns the result of whichever dialog was shown. Each method creates its dialog inside a UI
 * dispatcher callback and sets button captions from the resource loader there. It then enqueues
 * the dialog and passes the dialog's completion Task out through a TaskCompletionSource. The
 * caller awaits that Task to get the ContentMessageDialogResult. Neither method catches
 * exceptions.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class EnrollmentEulaDialogService: IEnrollmentEulaDialogService
    {
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService dialogQueueService;
        private readonly IResourceLoader resourceLoader;

        public EnrollmentEulaDialogService(IUIDispatcher dispatcher, IGenericDialogQueueService dialogQueueService, IResourceLoader resourceLoader)
        {
            uiDispatcher = dispatcher;
            this.dialogQueueService = dialogQueueService;
            this.resourceLoader = resourceLoader;
        }

        /// <summary>
        /// currentDevice and eulaContent are only handed to the dialog, which does whatever
        /// rendering and decision-making there is.
        /// </summary>
        public async Task<ContentMessageDialogResult> ShowEnrollmentEulaDialogAsync(EnrollmentEulaContent eulaContent, Logic.Models.Support.MyDeviceTile currentDevice)
        {
            var taskCompletionSource = new TaskCompletionSource<Task<ContentMessageDialogResult>>();

            await uiDispatcher.SafeActionAsync(() =>
            {
                // Resource lookups run inside the callback, so a failing lookup fails the
                // dispatcher action before SetResult is called.
                var enrollmentEulaDialog = new EnrollmentEulaDialog
                {
                    EulaContent = eulaContent,
                    CurrentDevice = currentDevice,
                    PrimaryButtonText = resourceLoader.GetString("Accept"),
                    CloseButtonText = resourceLoader.GetString("Decline/Content"),
                };
                dialogQueueService.EnqueueDialog(enrollmentEulaDialog);
                taskCompletionSource.SetResult(result: enrollmentEulaDialog.Task);
            }).ConfigureAwait(false);

            // The outer await gets the dialog's Task and the inner await waits for the user's
            // choice.
            return await await taskCompletionSource.Task;
        }

        public async Task<ContentMessageDialogResult> ShowEnrollmentEulaErrorDialogAsync()
        {
            var taskCompletionSource = new TaskCompletionSource<Task<ContentMessageDialogResult>>();

            await uiDispatcher.SafeActionAsync(() =>
            {
                // Only a primary "Retry" button is set here, so any other buttons come from the
                // dialog's own defaults.
                var eulaErrorDialog = new EulaErrorDialog() { PrimaryButtonText = resourceLoader.GetString("Retry/Content") };
                dialogQueueService.EnqueueDialog(eulaErrorDialog);
                taskCompletionSource.SetResult(result: eulaErrorDialog.Task);
            }).ConfigureAwait(false);

            // The returned result lets the caller decide whether to retry.
            return await await taskCompletionSource.Task;
        }
    }
}
