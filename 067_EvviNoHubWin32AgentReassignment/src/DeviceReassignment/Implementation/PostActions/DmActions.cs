/*
 * Updates the device-management client so that it matches the new user after reassignment, then
 * starts a check-in. The step is skipped with success when the device has no DM enrollment. It
 * fails when the SID cannot be replaced or when any exception occurs. The SID is replaced before
 * the UPN, so a SID failure leaves the UPN unchanged.
 */
using VELVEREN.Win32.Utilities.DmScheduler;
using VELVEREN.Win32.Utilities.MDMRegistration;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PostActions
{
    internal class DmActions : IPostReassignmentAction
    {
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly ILogger<DmActions> logger;
        private readonly IDmScheduler dmScheduler;

        public DmActions(IDmEnrollmentHandler dmEnrollmentHandler, ILogger<DmActions> logger, IDmScheduler dmScheduler)
        {
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.logger = logger;
            this.dmScheduler = dmScheduler;
        }

        public async Task<bool> RunAsync(ReassignmentContext context, DeviceCheckoutResponse checkoutResponse, bool alreadyReassigned, CancellationToken token)
        {
            try
            {
                // The cancellation exception is thrown inside the try, so a cancelled run is
                // caught below and reported as false rather than propagated.
                token.ThrowIfCancellationRequested();

                // skip DM operation if device is not DM enrolled.
                if (!context.DmClientEnrolled)
                {
                    // A device without DM enrollment has nothing to sync, so the step counts as
                    // successful.
                    logger.LogInformation("DM client is not enrolled so skipping DM sync.");
                    return true;
                }

                logger.LogInformation("Attempting to sync DM client");

                // replace "DM SID" with new id
                bool dmSidReplaced = dmEnrollmentHandler.ReplaceDmSid(context.UserSid);

                // On a failed SID replacement the method returns before touching the UPN or
                // scheduling a check-in.
                if (dmSidReplaced == false)
                {
                    logger.LogError("unable to replace DM Sid");
                    return false;
                }

                // replace "DM UPN" (Email-Address) with new email id
                await dmEnrollmentHandler.ReplaceDmUpnAsync(checkoutResponse.EmailAddress).ConfigureAwait(false);

                // force DM sync using script
                EvviNo.Hub.Win32Agent.Common.TaskExtensions.Forget(dmScheduler.ScheduleDmCheckInAsync());
                // The check-in is started with Forget and not awaited, so this log line and the
                // true result come before the check-in finishes, and its errors never reach the
                // catch below.
                logger.LogInformation("Started DM sync");

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to force DM sync");
                return false;
            }
        }
    }
}
