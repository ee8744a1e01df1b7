/*
 * Runs third-party remote management registration after device assignment and keeps runs from
 * overlapping. OnWin32AgentEventAsync reacts to DeviceAssignment events and starts
 * ProcessRegistrationAsync without awaiting it. ProcessRegistrationAsync takes a single-slot
 * semaphore, asks the helper whether the service is available, registers, and then sends a
 * DeviceCapability sample. Exceptions are logged and never rethrown, and the semaphore is released
 * only after it was actually taken.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.AdvancedRemoteManagement;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Win32Agent.Common;

namespace EvviNo.WUA.DorriVel.AdvancedRemoteManagement
{
    public class ThirdPartyRemoteManagementRegistrationHandler : Win32AgentEventSubscriberBase, IThirdPartyRemoteManagementRegistrationHandler
    {
        private readonly ILogger<ThirdPartyRemoteManagementRegistrationHandler> logger;
        private readonly ISampleSender sampleSender;
        private readonly CancellationToken serviceCancellation;
        private readonly IThirdPartyRemoteManagementHelper thirdPartyRemoteManagementHelper;
        private readonly IUnifiedHandler unifiedHandler;

        /// <summary>
        /// A single slot lets at most one registration run at a time; a second assignment event
        /// waits in the queue rather than running in parallel.
        /// </summary>
        private readonly SemaphoreSlim registrationSync = new SemaphoreSlim(1, 1);

        public ThirdPartyRemoteManagementRegistrationHandler(
            IUnifiedHandler unifiedHandler,
            IWin32TaskScheduler taskScheduler,
            IThirdPartyRemoteManagementHelper thirdPartyRemoteManagementHelper,
            ISampleSender sampleSender,
            ILogger<ThirdPartyRemoteManagementRegistrationHandler> logger)
            : base(taskScheduler)
        {
            // The scheduler's token is kept so that every run also stops when the service shuts
            // down, whatever token the caller passes.
            this.serviceCancellation = taskScheduler.Cancellation;
            this.unifiedHandler = unifiedHandler;
            this.thirdPartyRemoteManagementHelper = thirdPartyRemoteManagementHelper;
            this.sampleSender = sampleSender;
            this.logger = logger;
        }

        public async Task ProcessRegistrationAsync(bool isConsoleReportingNeeded, CancellationToken cancellation)
        {
            using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellation, this.serviceCancellation);
            // When the caller passes the service token itself, as OnWin32AgentEventAsync does,
            // that token is used directly. Otherwise the linked token is used, which is cancelled
            // when either source is. The using disposes the linked source when the method ends.
            var linkedCancellation = cancellation == this.serviceCancellation ? cancellation : cancellationTokenSource.Token;

            try
            {
                // If cancellation fires while waiting, the slot was never taken, so the method
                // returns before the finally that releases it.
                await this.registrationSync.WaitAsync(linkedCancellation).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                this.logger.LogWarning("Task Cancelled before run.");
                return;
            }

            try
            {
                // When the service is not available, nothing is registered and no sample is sent;
                // the method just releases the slot.
                if (await this.thirdPartyRemoteManagementHelper.IsThirdPartyRemoteManagementServiceAvailableAsync(isConsoleReportingNeeded, linkedCancellation).ConfigureAwait(false))
                {
                    this.logger.LogInformation("Found Advanced Remote Management service");
                    await this.thirdPartyRemoteManagementHelper.ProcessRegistrationAsync(linkedCancellation)
                                                               .ConfigureAwait(false);

                    // The sample is sent only after registration completes. Its own exceptions are
                    // caught inside SendDeviceCapabilitySampleAsync, so a failed send is not
                    // reported as a registration exception.
                    await this.SendDeviceCapabilitySampleAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "ProcessRegistration exception.");
            }
            finally
            {
                // This release pairs with the successful WaitAsync above; it runs on success, on
                // an unavailable service and on any caught exception.
                this.registrationSync.Release();
            }
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            if (agentContext.Event == Win32AgentEvent.DeviceAssignment)
            {
                // A first assignment always triggers registration; a reassignment triggers it only
                // when the agent behaviour type is ManagementPlane.
                if (!agentContext.Reassignment ||
                    await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false) == AgentBehaviourType.ManagementPlane)
                {
                    this.logger.LogInformation("Starting third party remote handlers.");

                    // The returned task is not awaited, so the event handler returns at once.
                    // Failures inside are logged by ProcessRegistrationAsync itself, and console
                    // reporting is always requested on this path.
                    ProcessRegistrationAsync(isConsoleReportingNeeded: true, TaskScheduler.Cancellation).Forget();
                }
            }
        }

        private async Task SendDeviceCapabilitySampleAsync()
        {
            try
            {
                // A false result is not logged; only success or an exception leaves a log entry,
                // and the exception is logged under the method's name.
                if (await sampleSender.SendSampleAsync(SampleType.DeviceCapability))
                {
                    this.logger.LogInformation("Successfully Sent DeviceCapability sample.");
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(SendDeviceCapabilitySampleAsync));
            }
        }
    }
}
