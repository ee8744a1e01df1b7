/*
 * Turns changes to the domain join status held in the hub's cache into workflow step success or
 * failure messages for every step waiting in the offline domain join tracking store. OnStartup has
 * to run first: it keeps the client and registers HandleAsync as the callback for the DomainJoined
 * item of the HubConfigurations cache. HandleAsync ignores Started and AlreadyJoined, waits a
 * configurable delay on Completed, then reads a copy of the tracked steps, publishes one event per
 * step concurrently, waits for all of them and empties the store. The tracking manager is the
 * state this handler shares with the code that adds steps for tracking.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using System.Diagnostics.CodeAnalysis;
using VELVEREN.Win32.Utilities.OfflineDomainJoin;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
using EvviNo.Hub.Win32Agent.Workflow.StepExecutors;
using EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;
using Core.Business;
using Core.Provider;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.DomainJoin
{
    /// <summary>
    /// Subscribe to the Hub's Cache for any Domain Join State changes.
    /// </summary>
    public class DomainJoinedEventHandler : IDomainJoinedEventHandler, IWin32Agent, IClientPlugin
    {
        /// <summary>
        /// Win32 Plugin Name.
        /// </summary>
        public string Name => "DomainJoinSubscriberPlugin";

        public Microsoft.Extensions.Logging.ILogger<DomainJoinedEventHandler> logger;
        public IOfflineDomainJoinTrackingManager trackingManager;
        private readonly IWorkflowMessagePublisher workflowMessagePublisher;
        private readonly IAsyncDelayer asyncDelayer;

        /// <summary>
        /// Agent Setting business instance
        /// </summary>
        private IAgentSettingBusiness agentSettingBusiness { get; set; }

        /// <summary>
        /// All five dependencies are stored as given with no null check, so a missing one shows up
        /// only when OnStartup or HandleAsync first uses it.
        /// </summary>
        public DomainJoinedEventHandler(Microsoft.Extensions.Logging.ILogger<DomainJoinedEventHandler> logger, IOfflineDomainJoinTrackingManager trackingManager,
            IWorkflowMessagePublisher workflowMessagePublisher, IAsyncDelayer asyncDelayer, IAgentSettingBusiness agentSettingBusiness)
        {
            this.logger = logger;
            this.trackingManager = trackingManager;
            this.workflowMessagePublisher = workflowMessagePublisher;
            this.asyncDelayer = asyncDelayer;
            this.agentSettingBusiness = agentSettingBusiness;
        }

        public IClient Client { get; private set; }


        /// <summary>
        /// OnStartup code.
        /// </summary>
        /// <param name="client">Client implementation.</param>
        /// <returns>A Task.</returns>
        [ExcludeFromCodeCoverage]
        public async Task OnStartup(IClient client)
        {
            // Client stays null until this runs.
            Client = client;

            logger.LogInformation("Registering for domain join hub cache events.");

            // HandleAsync receives the cached value typed as DomainJoinStatus, so tracked steps
            // can only be resolved after this registration has completed.
            await client.RegisterDataChangedHandlerAsync<DomainJoinStatus>(this, HandleAsync, "HubConfigurations", "DomainJoined").ConfigureAwait(false);

            return;
        }

        public async Task HandleAsync(string messageid, string cacheName, string dataName, string dataHash, DomainJoinStatus data)
        {
            logger.LogInformation("Received domain join hub cache event, DomainJoinStatus:{DomainJoinStatus}, messageId:{MessageId}, cacheName:{CacheName}, dataHash:{DataHash}", data, messageid, cacheName, dataHash);

            // These two statuses return before the clear at the end, so tracked steps stay in
            // place and wait for a later status.
            if (data == DomainJoinStatus.Started || data == DomainJoinStatus.AlreadyJoined)
            {
                return;
            }
            // All three statuses produce success events for every tracked step, and only Completed
            // waits before publishing.
            if (data == DomainJoinStatus.Error || data == DomainJoinStatus.Completed || data == DomainJoinStatus.CompletedPendingReboot)
            {
                if(data == DomainJoinStatus.Completed)
                {
                    int boot = await agentSettingBusiness.GetSettingAsync
                        ("WorkflowOfflineDomainJoinStepCompletionDelay", 60000).ConfigureAwait(false);
                    // A setting of zero or below falls back to the default, so 0 or -5 gives a
                    // 60000 ms (one minute) wait and 30000 gives 30 seconds.
                    boot = boot > 0 ? boot : 60000;
                    this.logger.LogInformation("Waiting for {WaitDuration} milliseconds before publishing success event.",boot);
                    await this.asyncDelayer.DelayAsync(TimeSpan.FromMilliseconds(boot)).ConfigureAwait(false);
                }

                // The list is a copy, so the clear at the end does not change what is iterated
                // here; with no tracked steps nothing is published and WhenAll completes at once.
                var trackedSteps = trackingManager.GetallTrackedSteps();
                var tasksList = new List<Task>();
                foreach (var trackedStep in trackedSteps)
                {
                    this.logger.LogInformation(
                        "Step {StepName} of workflow {WorkflowUuid} completed moving on to next step. CorrelationId:{CorrelationId}",
                        trackedStep.StepName,
                        trackedStep.WorkflowUuid,
                        trackedStep.CorrelationId);
                    WorkflowStepSuccessEvent successStepEvent = new WorkflowStepSuccessEvent(
                        stepName: trackedStep.StepName,
                        workflowUuid: trackedStep.WorkflowUuid,
                        contextIdentifier: trackedStep.ContextIdentifier,
                        correlationId: trackedStep.CorrelationId,
                        stepExecutionInfo: null);

                    // Task.Run with an async delegate returns a task that follows the publish
                    // itself, so IsFaulted reflects a failed publish. The continuation logs it and
                    // completes normally, so WhenAll below does not throw and the other events
                    // still go out.
                    var standaloneTask = Task.Run(() => this.workflowMessagePublisher.PublishWorkflowStepMessageAsync(successStepEvent)).ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                            this.logger.LogError(t.Exception,
                                "An error occurred while publishing workflow step success event.");
                    }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
                    
                    tasksList.Add(standaloneTask);
                }

                // Every publish and its logging continuation finish before the store is cleared,
                // and events for different steps may arrive in any order.
                await Task.WhenAll(tasksList).ConfigureAwait(false);
            }
            else if (data == DomainJoinStatus.JoinCancelled || data == DomainJoinStatus.JoinFailedNeedReboot)
            {
                // Same fan-out as the success branch, but with failure events and no delay.
                var trackedSteps = trackingManager.GetallTrackedSteps();
                var tasksList = new List<Task>();
                foreach (var trackedStep in trackedSteps)
                {
                    this.logger.LogInformation(
                        "Step {StepName} of workflow {WorkflowUuid} failed. CorrelationId:{CorrelationId}",
                        trackedStep.StepName,
                        trackedStep.WorkflowUuid,
                        trackedStep.CorrelationId);
                    WorkflowStepFailedEvent failedStepEvent = new WorkflowStepFailedEvent(
                        stepName: trackedStep.StepName,
                        workflowUuid: trackedStep.WorkflowUuid,
                        contextIdentifier: trackedStep.ContextIdentifier,
                        correlationId: trackedStep.CorrelationId);

                    var standaloneTask = Task.Run(() => this.workflowMessagePublisher.PublishWorkflowStepMessageAsync(failedStepEvent)).ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                            this.logger.LogError(t.Exception,
                                "An error occurred while publishing workflow step failure event.");
                    }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);

                    tasksList.Add(standaloneTask);
                }

                await Task.WhenAll(tasksList).ConfigureAwait(false);
            }

            // Reached after either publishing branch and also for a status that none of the
            // branches matches, which drops tracked steps without sending any event. The boolean
            // result is not checked.
            trackingManager.RemoveAllTrackedSteps();

            await Task.CompletedTask;
        }

    }
}
