/*
 * Publishes the validation-success event to the reassignment UI as the final user-visible step.
 * Cancellation or any failure while publishing is logged and reported as false rather than thrown.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PostActions
{
    internal class UpdateUi : IPostReassignmentAction
    {
        private readonly IHandleReassignmentUi uiHandler;
        private readonly ILogger<UpdateUi> logger;

        public UpdateUi(IHandleReassignmentUi uiHandler, ILogger<UpdateUi> logger)
        {
            // Each dependency is checked with Enforce.NotNull before it is stored.
            Enforce.NotNull(uiHandler, nameof(uiHandler));
            Enforce.NotNull(logger, nameof(logger));

            this.uiHandler = uiHandler;
            this.logger = logger;
        }

        public async Task<bool> RunAsync(ReassignmentContext context, DeviceCheckoutResponse checkoutResponse, bool alreadyReassigned, CancellationToken token)
        {
            try
            {
                // Cancellation is checked before publishing, so a cancelled run never shows
                // success, and the caught exception gives false.
                token.ThrowIfCancellationRequested();

                // publish success event
                await uiHandler.PublishValidationSuccessAsync().ConfigureAwait(false);

                return true;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to update UI after reassignment");
                return false;
            }
        }
    }
}
