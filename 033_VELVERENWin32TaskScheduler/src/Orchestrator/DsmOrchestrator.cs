/*
 * Starts, triggers and stops the DSM and workflow services in response to agent events for
 * enrolled devices. OnWin32AgentEventAsync ignores events while the device is not enrolled and
 * maps each known event to a step. Logon and delayed startup run StartDSMAndWorkflowsAsync. Logon,
 * unlock and enrollment package updates push workflow trigger events. Enrollment completion either
 * starts the startup workflows or resets for reassignment, and service stop resets the workflow
 * threads. Most steps first check the WORKFLOW and DSM feature keys and do nothing when both are
 * off, and most catch and log their own failures.
 */
namespace VELVEREN.Win32.TaskScheduler.Orchestrator
{
    using System;
    using System.Collections.Generic;
    using System.Reactive;
    using System.Reactive.Threading.Tasks;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Messaging;
    using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
    using LanvaRen.UEM.DesiredStateManagement.Scheduler;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.TaskScheduler.Dsm;
    using VELVEREN.Win32.TaskScheduler.Workflow;
    using VELVEREN.Win32.TaskScheduler.Workflow.Triggers;
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Core.Provider.Onboarding;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.DependencyInjection;
    using EvviNo.Hub.Win32Agent.DSM;
    using EvviNo.Hub.Win32Agent.DSM.Scheduler.ConflictResolution;
    using EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator;
    using EvviNo.Hub.Win32Agent.Workflow.StepExecutors;

    public class DsmOrchestrator : Win32AgentEventSubscriberBase, IDsmOrchestrator
    {
        private readonly IWorkflowInitializer workflowInitializer;
        private readonly IWorkflowEventTriggerManager workflowEventTriggerManager;
        private readonly IDsmScheduler dsmScheduler;
        private readonly IFeatureHelper featureHelper;
        private readonly ITaskScheduler dsmTaskScheduler;
        private readonly IStepStatusReportingScheduler stepStatusReportingScheduler;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ILogger<DsmOrchestrator> logger;
        private readonly IWorkflowFeedbackFromDsmAsyncObserver workflowFeedbackFromDsmAsyncObserver;
        private readonly IServiceProvider serviceProvider;
        private readonly ICRClearStateScheduler conflictResolutionScheduler;
        private readonly IOnboardingStatusChangeObserver onboardingStatusChangeObserver;
        private readonly IOnboardingDetailProvider onboardingDetailProvider;
        private readonly IHelper helper;

        /// <summary>
        /// Hold the subscriptions of tasks the event handler starts but does not await, so Dispose
        /// can release them.
        /// </summary>
        private IDisposable startBusinessThreadsSubscription;
        private IDisposable logonSubscription;
        private IDisposable startupDelayedSubscription;

        public DsmOrchestrator(
            IWorkflowInitializer workflowInitializer,
            IWorkflowEventTriggerManager workflowEventTriggerManager,
            IDsmScheduler dsmScheduler,
            IFeatureHelper featureHelper,
            ITaskScheduler dsmTaskScheduler,
            IStepStatusReportingScheduler stepStatusReportingScheduler,
            IUnifiedHandler unifiedHandler,
            IWin32TaskScheduler taskScheduler,
            IWorkflowFeedbackFromDsmAsyncObserver workflowFeedbackFromDsmAsyncObserver,
            IServiceProvider serviceProvider,
            ICRClearStateScheduler conflictResolutionScheduler,
            IOnboardingStatusChangeObserver onboardingStatusChangeObserver,
            IOnboardingDetailProvider onboardingDetailProvider,
            IHelper helper,
            ILogger<DsmOrchestrator> logger)
            : base(taskScheduler)
        {
            this.workflowInitializer = workflowInitializer;
            this.workflowEventTriggerManager = workflowEventTriggerManager;
            this.dsmScheduler = dsmScheduler;
            this.featureHelper = featureHelper;
            this.dsmTaskScheduler = dsmTaskScheduler;
            this.stepStatusReportingScheduler = stepStatusReportingScheduler;
            this.unifiedHandler = unifiedHandler;
            this.workflowFeedbackFromDsmAsyncObserver = workflowFeedbackFromDsmAsyncObserver;
            this.serviceProvider = serviceProvider;
            this.conflictResolutionScheduler = conflictResolutionScheduler;
            this.onboardingStatusChangeObserver = onboardingStatusChangeObserver;
            this.onboardingDetailProvider = onboardingDetailProvider;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Runs the startup sequence when at least one of the WORKFLOW and DSM keys is on;
        /// sleepTime is passed through to workflow initialization.
        /// </summary>
        public async Task StartDSMAndWorkflowsAsync(TimeSpan sleepTime)
        {
            logger.LogInformation("DSM and Workflows startup handling.");
            try
            {
                // The WORKFLOW and DSM keys decide whether anything runs at all, while the three
                // async flags below only add optional pieces.
                var isWorkflowFeatureEnabled = this.featureHelper.GetFeatureKeyValue("WORKFLOW", false);
                var isDsmFeatureEnabled = this.featureHelper.GetFeatureKeyValue("DSM", false);
                var appDeliveryAtScaleEnabled = await this.featureHelper.IsFeatureEnabledAsync("AppDeliveryAtScale").ConfigureAwait(false);
                var profileDeliveryAtScaleEnabled = await this.featureHelper.IsFeatureEnabledAsync("ProfileDeliveryAtScale").ConfigureAwait(false);
                var onboardingEnabled = await this.featureHelper.IsFeatureEnabledAsync("WindowsCustomOnboardingFeatureFlag").ConfigureAwait(false);

                if (!isWorkflowFeatureEnabled && !isDsmFeatureEnabled)
                {
                    logger.LogInformation($"DSM and Workflow features are disabled, skipping initialization of workflows");
                    return;
                }

                // Either at-scale flag wires the sync request and workflow feedback observers and
                // schedules the conflict resolution clear-state task before DSM is scheduled.
                if (appDeliveryAtScaleEnabled || profileDeliveryAtScaleEnabled)
                {
                    logger.LogInformation($"App or Profile delivery at scale enabled. Subscribing syncRequest, workflow feedback observer.");
                    this.serviceProvider.GetService<ISyncMessageRequestObserver>().Subscribe();
                    this.serviceProvider.GetService<OverrideCreationAsyncObserver>();
                    this.workflowFeedbackFromDsmAsyncObserver.Subscribe();

                    await this.conflictResolutionScheduler.ScheduleCRClearStateTaskAsync().ConfigureAwait(false);
                }

                if (onboardingEnabled)
                {
                    var onboardingDetail = this.onboardingDetailProvider.GetOnboardingDetail();
                    // A null detail makes both comparisons true, so the observer is subscribed;
                    // only a COMPLETED or FAILED status skips it. For example, status COMPLETED
                    // fails the first test and nothing is subscribed.
                    if (onboardingDetail?.Status != OnboardingStatus.COMPLETED && onboardingDetail?.Status != OnboardingStatus.FAILED)
                    {
                        logger.LogInformation($"Onboarding feature enabled and onboarding is not complete. Subscribing onboarding status change observer.");
                        this.onboardingStatusChangeObserver.Subscribe();
                    }
                }

                // These four run in this order, each one awaited; an exception in one skips the
                // rest and is logged below. For example, a failing DSM schedule leaves the
                // workflows uninitialized.
                await this.dsmScheduler.ScheduleAsync().ConfigureAwait(false);
                await this.workflowInitializer.InitializeWorkflowsAsync(sleepTime).ConfigureAwait(false);
                await this.dsmTaskScheduler.InitAsync().ConfigureAwait(false);
                await this.stepStatusReportingScheduler.ScheduleStepStatusReporting().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, $"Error scheduling workflows and DSM.");
            }
        }

        public async Task InitializeStartupWorkflowsAsync()
        {
            // Guid.Parse runs outside the try of InitiateStartupWorkflowsAsync, so a uuid that is
            // not a GUID throws to the caller, here the EnrollmentStateComplete branch of the
            // event handler.
            var uuid = await this.unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
            await InitiateStartupWorkflowsAsync(Guid.Parse(uuid));
        }

        public async Task InitiateStartupWorkflowsAsync(Guid deviceUuid)
        {
            try
            {
                var workflowFeatureEnabled = this.featureHelper.GetFeatureKeyValue("WORKFLOW", false);
                var dsmFeatureEnabled = this.featureHelper.GetFeatureKeyValue("DSM", false);
                if (workflowFeatureEnabled || dsmFeatureEnabled)
                {
                    await this.workflowInitializer.InitializeStartupWorkflowsAsync(deviceUuid).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, $"Error starting startup workflows");
            }
        }

        /// <summary>
        /// Pushes a workflow trigger for eventType when either feature key is on; errors are logged
        /// together with the event type.
        /// </summary>
        public void InsertWorkflowEventForTrigger(EventType eventType)
        {
            try
            {
                var workflowFeatureEnabled = this.featureHelper.GetFeatureKeyValue("WORKFLOW", false);
                var dsmFeatureEnabled = this.featureHelper.GetFeatureKeyValue("DSM", false);
                if (workflowFeatureEnabled || dsmFeatureEnabled)
                {
                    // The null-conditional call turns a missing trigger manager into a no-op
                    // instead of an exception.
                    this.workflowEventTriggerManager?.InsertJobToEventManager(eventType);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, $"Error inserting triggers for workflows for : {{eventype}}", eventType);
            }
        }

        public void StopWorkflowAndDsmSchedules()
        {
            try
            {
                // Started without awaiting: the catch sees only exceptions thrown before the
                // returned task's first await, and later failures of that task are not observed
                // here.
                _ = workflowInitializer.ResetWorkflowThreadsAsync();
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to stop workflow event manager.");
            }
        }

        /// <summary>
        /// Used for reassignment: unschedules DSM, resets the workflow threads for reassignment,
        /// then uninitializes the DSM task scheduler, in that order; a failure stops the remaining
        /// steps and is logged.
        /// </summary>
        public async Task ResetDsmAndWorkflowAsync()
        {
            try
            {
                await this.dsmScheduler.UnscheduleAsync().ConfigureAwait(false);
                await this.workflowInitializer.ResetWorkflowThreadsForReassignmentAsync().ConfigureAwait(false);
                await this.dsmTaskScheduler.UnInitAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error unscheduling DSM and resetting workflows for reassignment");
            }
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            // Every event is ignored until the context reports the device as enrolled.
            if (!agentContext.Enrolled)
            {
                return;
            }
            switch (agentContext.Event)
            {
                case Win32AgentEvent.EnrollmentStateComplete:
                    if (agentContext.Reassignment)
                    {
                        // The reset runs without blocking the handler; the observable emits once
                        // when the task completes, which writes the log line.
                        this.startBusinessThreadsSubscription = this.ResetDsmAndWorkflowAsync().ToObservable().Subscribe(x =>
                        {
                            logger.LogInformation($"Reset workflows and DSM");
                        });
                    }
                    else
                    {
                        await this.InitializeStartupWorkflowsAsync().ConfigureAwait(false);
                    }

                    break;

                case Win32AgentEvent.LoggedOn:
                    this.InsertWorkflowEventForTrigger(EventType.LOGIN);
                    // Not awaited: the handler moves on to the session check while startup runs,
                    // with a 15-second sleep time passed to workflow initialization.
                    this.logonSubscription = this.StartDSMAndWorkflowsAsync(TimeSpan.FromSeconds(15)).ToObservable().Subscribe(x =>
                    {
                        logger.LogInformation($"Started DSM and workflows");
                    });
                    // The immediate one-time DSM sync is scheduled only for a valid user session,
                    // and it may be scheduled before the startup sequence above has finished.
                    if (await this.helper.IsValidUserSessionAsync().ConfigureAwait(false))
                    {
                        await this.dsmScheduler.ScheduleImmediateOnceOnlyDsmSyncAsync().ConfigureAwait(false);
                    }

                    break;

                case Win32AgentEvent.MachineSessionUnlocked:
                    this.InsertWorkflowEventForTrigger(EventType.UNLOCK);
                    break;

                case Win32AgentEvent.Initialize_StartupDelayed:
                    // The same startup as on logon, but with no trigger event and no immediate
                    // sync.
                    this.startupDelayedSubscription = this.StartDSMAndWorkflowsAsync(TimeSpan.FromSeconds(15)).ToObservable().Subscribe(x =>
                    {
                        logger.LogInformation($"Started DSM and workflows");
                    });
                    break;

                case Win32AgentEvent.EnrollmentPackageUpdated:
                    this.InsertWorkflowEventForTrigger(EventType.ENROLLMENT);
                    break;

                case Win32AgentEvent.Service_Stopping:
                    this.StopWorkflowAndDsmSchedules();
                    break;

                case Win32AgentEvent.Initialize_EnrolledStartup:
                    // On enrolled startup only the post-enrollment DSM schedule is set up; the
                    // full startup waits for delayed startup or logon.
                    await this.dsmScheduler.SchedulePostEnrollmentAsync().ConfigureAwait(false);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Disposing these subscriptions only drops the completion log callbacks; no cancellation
        /// token is passed, so running tasks are not cancelled.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.startBusinessThreadsSubscription?.Dispose();
                this.logonSubscription?.Dispose();
                this.startupDelayedSubscription?.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override async Task OnResetBusinessThreadsAsync()
        {
            try
            {
                // All four resets start together; WhenAll waits for every one to finish and then
                // rethrows a failure, which is logged. Unlike ResetDsmAndWorkflowAsync, this also
                // unschedules the conflict resolution clear-state task and uses the
                // non-reassignment workflow reset.
                await Task.WhenAll(new List<Task>
                {
                    this.conflictResolutionScheduler.UnscheduleCRClearStateTaskAsync(),
                    this.dsmScheduler.UnscheduleAsync(),
                    this.workflowInitializer.ResetWorkflowThreadsAsync(),
                    this.dsmTaskScheduler.UnInitAsync()
                }).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to reset DSM and Workflow threads.");
            }
        }
    }
}
