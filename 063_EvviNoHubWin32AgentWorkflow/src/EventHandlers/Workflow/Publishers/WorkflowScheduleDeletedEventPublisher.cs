using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Factories;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers
{
    /// <summary>
    /// Publisher class for workflow delete step event.
    /// </summary>
    public class WorkflowScheduleDeletedEventPublisher : IWorkflowScheduleDeletedEventPublisher
    {
        private readonly IServiceFactory serviceFactory;
        private readonly ILogger<WorkflowScheduleDeletedEventPublisher> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowScheduleDeletedEventPublisher"/> class.
        /// </summary>
        /// <param name="serviceFactory">The Service factory instance.</param>
        /// <param name="logger">The logger instance.</param>
        public WorkflowScheduleDeletedEventPublisher(
            IServiceFactory serviceFactory,
            ILogger<WorkflowScheduleDeletedEventPublisher> logger)
        {
            this.serviceFactory = serviceFactory;
            this.logger = logger;
        }

        /// <summary>
        /// Publishes the workflow deleted event.
        /// </summary>
        /// <param name="workflowUuid">The workflow unique identifier.</param>
        /// <param name="stepName">The workflow step name.</param>
        /// <returns>Returns task containing true if message successfully queued, false otherwise.</returns>
        public async Task<bool> WorkflowScheduleDeletedAsync(Guid workflowUuid, string stepName)
        {
            try
            {
                List<IWorkflowScheduleDeletedEventSubscriber> subscribers = this.serviceFactory.GetInstances<IWorkflowScheduleDeletedEventSubscriber>().ToList();

                if (!subscribers.Any())
                {
                    this.logger.LogDebug("No instances of subscribers found for message type: {MessageType}", nameof(IWorkflowScheduleDeletedEventSubscriber));
                    return false;
                }

                await Task.WhenAll(subscribers.Select(i => i.HandleWorkflowScheduleDeletedEventAsync(workflowUuid, stepName))).ConfigureAwait(false);
                return true;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error while handling workflow schedule deleted event and removing workflow step from tracking. WorkflowUuid:{WorkflowUuid}, StepName:{StepName}", workflowUuid, stepName);
            }

            return false;
        }
    }
}
