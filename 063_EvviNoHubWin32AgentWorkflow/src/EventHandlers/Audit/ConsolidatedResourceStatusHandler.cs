/*
 * Answers a tray app request by reading every stored workflow status record and flattening it into
 * a list of audit records: for each workflow with a valid, non-empty UUID, one workflow-level
 * record followed by one record per step. Deployment mode comes from the event helper using the
 * parsed UUID; everything else is copied from the stored status, with missing text replaced by
 * defaults. Any exception is logged and answered with a routing failure and a null list instead of
 * a partial one.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Audit
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading.Tasks;

    using Core.Model;
    using Core.Provider;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.HubApi.Apps;
    using EvviNo.Hub.Sdk.ClientPlatform.Api;
    using EvviNo.Hub.Sdk.ClientPlatform.Client;
    using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

    /// <summary>
    /// Handles requests from Agent Tray App to send consolidated workflow status records from storage.
    /// </summary>
    public class ConsolidatedResourceStatusHandler : RequestHandler<List<HubAudit>>, IWin32Agent
    {
        /// <summary>
        /// Gives eight date digits, a literal T, six time digits and a literal Z; the Z is only
        /// text, so values not already in UTC are not converted by it.
        /// </summary>
        private const string DateTimeFormat = "yyyyMMddTHHmmssZ";

        private readonly IWorkflowStatusProvider workflowStatusProvider;

        private readonly IWorkflowEventHelper workflowEventHelper;

        private readonly ILogger<ConsolidatedResourceStatusHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsolidatedResourceStatusHandler"/> class.
        /// </summary>
        /// <param name="workflowStatusProvider"><see cref="IWorkflowStatusProvider"/></param>
        /// <param name="workflowEventHelper"><see cref="IWorkflowEventHelper"/></param>
        /// <param name="logger"><see cref="ILogger{Category}"/></param>
        public ConsolidatedResourceStatusHandler(IWorkflowStatusProvider workflowStatusProvider, IWorkflowEventHelper workflowEventHelper, ILogger<ConsolidatedResourceStatusHandler> logger)
        {
            this.workflowStatusProvider = workflowStatusProvider;
            this.workflowEventHelper = workflowEventHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Processes incoming consolidated resource status request from Agent Tray App.
        /// </summary>
        /// <param name="messageId">Message id provided by caller.</param>
        /// <returns>Returns <see cref="List{HubAudit}"/></returns>
        public override async Task<(MessageStatus, List<HubAudit>)> HandlerAsync(string messageId)
        {
            this.logger.LogInformation("Received consolidated workflow status request - MessageId: {MessageId}", messageId);

            try
            {
                var consolidatedResourceList = new List<HubAudit>();
                var workflowStatusList = await this.workflowStatusProvider.GetAllWorkflowStatusAsync().ConfigureAwait(false);

                // An empty store still counts as successful routing and is answered with an empty
                // list rather than null.
                if (workflowStatusList.Count == 0)
                {
                    this.logger.LogInformation("No workflow status entries found to consolidate.");
                    return (MessageStatus.MessageRoutedSuccessfully, consolidatedResourceList);
                }

                foreach (WorkflowStatusModel workflow in workflowStatusList)
                {
                    // Records whose UUID does not parse or equals Guid.Empty are logged and
                    // skipped while the rest continue; the original UUID string, not the parsed
                    // Guid, goes into the audit fields.
                    if (!Guid.TryParse(workflow.WorkflowUuid, out Guid parsedWorkflowUuid) || parsedWorkflowUuid == Guid.Empty)
                    {
                        this.logger.LogError("Failed to parse workflowUuid for workflow status entry : {@WorkflowStatus}", workflow);
                        continue;
                    }

                    // add parent hub audit record
                    var workflowStatus = new HubAudit()
                    {
                        EventSource = EventSource.EvtHub,
                        CorrelationId = Guid.NewGuid().ToString(),
                        EventTime = DateTimeOffset.UtcNow.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
                        WorkflowStatus = new Audits.Workflows.WorkflowStatus()
                        {
                            WorkflowUuid = workflow.WorkflowUuid,
                            WorkflowName = workflow.WorkflowName ?? "null",
                            WorkflowVersion = workflow.Version ?? "null",
                            WorkflowStatus_ = workflow.Status ?? string.Empty,
                            WorkflowType = workflow.Type ?? "null",
                            DeploymentMode = this.workflowEventHelper.GetDeploymentMode(parsedWorkflowUuid) ?? string.Empty,
                            WorkflowStepsCount = workflow.Steps?.Count ?? 0,
                            SampleReportedTime = workflow.ReportedAt.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
                            ModifiedTime = workflow.LastModifiedOn.ToString(DateTimeFormat, CultureInfo.InvariantCulture)
                        }
                    };

                    // The workflow record is added before its steps, so the list keeps each
                    // workflow followed by its own step records.
                    consolidatedResourceList.Add(workflowStatus);

                    // add child hub audit records for each step
                    foreach (var step in workflow.Steps ?? new List<WorkflowStepModel>())
                    {
                        // A null Steps list yields no step records and a step count of 0; step
                        // UUID, name and status fall back to empty strings, and step times are
                        // formatted as stored.
                        consolidatedResourceList.Add(new HubAudit()
                        {
                            EventSource = EventSource.EvtHub,
                            CorrelationId = Guid.NewGuid().ToString(),
                            EventTime = DateTimeOffset.UtcNow.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
                            WorkflowStepStatus = new Audits.Workflows.WorkflowStepStatus()
                            {
                                WorkflowUuid = workflow.WorkflowUuid,
                                WorkflowName = workflow.WorkflowName ?? "null",
                                WorkflowVersion = workflow.Version ?? "null",
                                StepUuid = step.Uuid ?? string.Empty,
                                StepName = step.StepName ?? string.Empty,
                                StepStatus = step.Status ?? string.Empty,
                                ModifiedTime = step.LastModifiedOn.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
                                SampleReportedTime = step.ReportedAt.ToString(DateTimeFormat, CultureInfo.InvariantCulture)
                            }
                        });
                    }
                }

                return (MessageStatus.MessageRoutedSuccessfully, consolidatedResourceList);
            }
            catch (Exception e)
            {
                // The exception is swallowed here and control falls to the failure return below,
                // discarding any records built so far.
                this.logger.LogError(e, "Failed to send consolidated workflow status.");
            }

            return (MessageStatus.MessageRoutingFailure, null);
        }
    }
}
