/*
 * Pre-reassignment step that sets, from the trigger alone, whether the fallback user attribute may
 * be used. MessageReceived, HmacSync, NetworkChange and AssignToLoggedInUser turn it off; every
 * other trigger value reaches the default branch and turns it on. The step always reports success
 * through an already-completed task and does not look at the cancellation token.
 */
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PreChecks
{
    #region Class: PopulateUseFallbackAttribute

    internal class PopulateUseFallbackAttribute : IPreReassignmentCheck
    {
        private readonly ILogger<PopulateUseFallbackAttribute> logger;

        public PopulateUseFallbackAttribute(ILogger<PopulateUseFallbackAttribute> logger)
        {
            this.logger = logger;
        }

        public Task<ReassignmentResult> RunAsync(ReassignmentContext context, CancellationToken token)
        {
            switch(context.Trigger)
            {
                case Trigger.MessageReceived:
                case Trigger.HmacSync:
                case Trigger.NetworkChange:
                case Trigger.AssignToLoggedInUser:
                    context.UseFallbackAttribute = false;
                    break;

                default:
                    context.UseFallbackAttribute = true;
                    break;
            }
            logger.LogDebug("Trigger: {trigger}, UserFallbackAttribute: {useFallback}", context.Trigger, context.UseFallbackAttribute);
            // Nothing here can fail, so the result carries IsSuccess true and no EventData.
            return Task.FromResult(new ReassignmentResult() { IsSuccess = true });
        }
    }

    #endregion
}
