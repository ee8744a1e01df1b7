using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// UAP implementation of <see cref="IChangeMfaDeviceDialogService"/>.
    /// </summary>
    public class ChangeMfaDeviceDialogService : IChangeMfaDeviceDialogService
    {
        private readonly ILogger<ChangeMfaDeviceDialogService> logger;
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService genericDialogQueueService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeMfaDeviceDialogService"/> class.
        /// </summary>
        public ChangeMfaDeviceDialogService(ILogger<ChangeMfaDeviceDialogService> logger, IUIDispatcher dispatcher, IGenericDialogQueueService genericDialogQueueService)
        {
            this.logger = logger;
            uiDispatcher = dispatcher;
            this.genericDialogQueueService = genericDialogQueueService;
        }

        /// <summary>
        /// opens the select Mfa device dialog.
        /// </summary>
        /// <param name="myMfaDevices">has list of all the added devices by the user.</param>
        /// <returns>returns whether the device has been updated or not.</returns>
        public async Task<bool> ShowAsync(IEnumerable<MyMfaDevice> myMfaDevices)
        {
            try
            {
                // The dialog's Task reports whether the device was changed; the outer Task only
                // signals that the dialog has been queued.
                var asyncOperation = new TaskCompletionSource<Task<bool>>();
                await uiDispatcher.SafeActionAsync(() =>
                {
                    var selectMfaDeviceContentDialog = new ChangeMfaDeviceContentDialog(myMfaDevices);

                    // Enqueue dialog to ensure it gets displayed after the scenario card opened dialog is closed.
                    // A call to Window.Content will close all the open dialogs.
                    genericDialogQueueService.EnqueueDialog(selectMfaDeviceContentDialog);
                    asyncOperation.SetResult(selectMfaDeviceContentDialog.Task);
                }).ConfigureAwait(false);

                return await await asyncOperation.Task;
            }
            catch (Exception ex)
            {
                // The exception is passed as a message argument rather than as the exception
                // parameter, so it is logged as text.
                logger.LogError("Error Select Mfa Device Dialog Service content dialog {ex}", ex);
            }

            // Errors give false, the same result as no change.
            return false;
        }
    }
}
