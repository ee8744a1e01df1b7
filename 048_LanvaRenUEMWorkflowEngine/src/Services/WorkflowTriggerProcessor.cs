/*
 * Starts every configured workflow that has an event trigger matching a device event such as
 * login, logout, startup or network change. It loads all workflow configurations and keeps those
 * with an Event or ScheduleAndEvent trigger for that event. Each match is handed to the actions
 * processor, with the trigger source looked up from the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.CorrelationManager.Correlator;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    class WorkflowTriggerProcessor : IWorkflowTriggerProcessor
    { 
        private readonly IWorkflowActionsProcessor workflowStart;
        private readonly IWorfklowConfigRepository worfklowConfigRepository;
        private readonly ILogger<WorkflowTriggerProcessor> logger;
        /// <summary>
        /// Translates the incoming event into the trigger source passed to StartAsync; an event
        /// missing from this map throws on lookup, and the catch below logs it.
        /// </summary>
        private readonly Dictionary<TriggerEvent, TriggerSource> eventTriggerMap = new Dictionary<TriggerEvent, TriggerSource>()
        {
             {TriggerEvent.Login, TriggerSource.LOGIN},
             {TriggerEvent.Logout, TriggerSource.LOGOUT},
             {TriggerEvent.Startup, TriggerSource.STARTUP},
             {TriggerEvent.Unknown, TriggerSource.DEFAULT},
             {TriggerEvent.NetworkChange, TriggerSource.NETWORKCHANGE}
        };

        public WorkflowTriggerProcessor(IWorfklowConfigRepository worfklowConfigRepository, IWorkflowActionsProcessor workflowStart, ICorrelatorProvider correlatorProvider, ILogger<WorkflowTriggerProcessor> logger)
        {
            this.workflowStart = workflowStart;
            this.worfklowConfigRepository = worfklowConfigRepository;
            this.logger = logger;
        }

        public async Task TriggerAllWorkflowsForEventAsync(TriggerEvent triggerEvent, Guid deviceUuid)
        {
            try
            {
                // Unknown events are rejected before any configuration is loaded.
                if (triggerEvent == TriggerEvent.Unknown )
                {
                    logger.LogWarning("Unable to trigger workflows for the event source {TriggerEvent} for {DeviceUuid}", triggerEvent, deviceUuid);
                    return;
                }

                var workflows = this.worfklowConfigRepository.LoadAllConfig(TriggerType.None);

                foreach (var config in workflows)
                {
                    // A workflow qualifies when any of its triggers is an Event or
                    // ScheduleAndEvent trigger for this exact event; schedule-only triggers are
                    // ignored.
                    var eventTriggers = config.Triggers.Where(x => (x.TriggerType == TriggerType.Event || x.TriggerType == TriggerType.ScheduleAndEvent) && x.TriggerEventValue == triggerEvent);
            
                    if (eventTriggers.Any())
                    {
                        logger.LogInformation("Triggering workflow {WorkflowUuid} for the event {TriggerEvent} for the device {DeviceUuid}", config.WorkflowUuid, triggerEvent, deviceUuid);
                        // Workflows start one at a time, and an exception from one ends the loop,
                        // so later matching workflows are not started for this event.
                        await this.workflowStart.StartAsync(config.WorkflowUuid, deviceUuid, eventTriggerMap[triggerEvent], false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller does not see a failure.
                logger.LogError(ex, "Failed to trigger workflows for source {TriggerEvent} and device {DeviceUuid}.", triggerEvent, deviceUuid);
            }
        }
    }
}
