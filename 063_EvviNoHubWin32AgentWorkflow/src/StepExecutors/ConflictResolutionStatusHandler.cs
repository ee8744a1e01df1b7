/*
 * Builds the status info for a conflict-resolution feedback step. The feedback's additional info
 * is deserialized into a resource hierarchy, and the first node whose version matches the
 * requested one supplies the app name plus either the resolving workflow or the type of its first
 * resolved source. When a workflow-type source is found, GetWorkflowDetails fills the same
 * dictionary with workflow and step names and returns a result that replaces the default. Any
 * exception is logged, and the result built so far is returned, which may be the NO_ERROR default
 * without data.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine;
    using LanvaRen.UEM.WorkflowEngine.Entity;
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using LanvaRen.UEM.WorkflowEngine.Extensions;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using LanvaRen.UEM.WorkflowEngine.Models;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using DesiredStateConstants = LanvaRen.UEM.DesiredStateManagement.Utilities.Constants.Common;
    using DesiredStateEntity = LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;

    /// <inheritdoc/>
    public class ConflictResolutionStatusHandler : IHandleConflictResolutionStatus
    {
        /// <summary>
        /// Fallback names used when the looked-up workflow or app name is null or whitespace.
        /// </summary>
        private const string DefaultWorkflowName = "workflow";
        private const string DefaultAppName = "app";
        private readonly IAppMetadataProvider appProvider;
        private readonly IWorkflowRepository workflowRepository;
        private readonly ILogger<ConflictResolutionStatusHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConflictResolutionStatusHandler"/> class
        /// that is used to fetch the additional info required for the ConflictResolution category.
        /// </summary>
        /// <param name="workflowRepository">An instance of <see cref="IWorkflowRepository"/>.</param>
        /// <param name="appProvider">An instance of <see cref="IAppMetadataProvider"/>.</param>
        /// <param name="logger">A logger instance to log messages.</param>
        public ConflictResolutionStatusHandler(IWorkflowRepository workflowRepository, IAppMetadataProvider appProvider, ILogger<ConflictResolutionStatusHandler> logger)
        {
            this.workflowRepository = workflowRepository;
            this.appProvider = appProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<StepExecutionInfo> GenerateStepExecutionInfoAsync(Entities.WorkflowFeedbackEntity feedbackEntity, string version)
        {
            Dictionary<string, string> statusInfoData;
            // Default result returned unchanged when no node matches the version or parsing fails.
            StepExecutionInfo stepExecution = new StepExecutionInfo
            {
                StatusInfo = new StatusInfo { Code = WorkflowStepStatusCode.NO_ERROR.GetValue() }
            };

            try
            {
                statusInfoData = new Dictionary<string, string>();
                statusInfoData.Add("version", version);
                // A null deserialization result leaves this null, so the foreach below throws and
                // the catch block logs it.
                var resourceHierarchies = JsonConvert.DeserializeObject<DesiredStateEntity.ResourceExecutionHierarchy>(feedbackEntity.AdditionalInfo)?.ResourceHierarchyNodes;

                foreach (var resource in resourceHierarchies)
                {
                    // The comparison ignores case, so "1.0A" matches "1.0a"; the break below stops
                    // after the first match, so later nodes with the same version are ignored.
                    if (string.Equals(version, resource?.Version, StringComparison.OrdinalIgnoreCase))
                    {
                        var appMetadata = await appProvider
                                .GetAppMetaDataAsync(resource?.ResourceIdentifier, version)
                                .ConfigureAwait(false);

                        var appName = appMetadata?.Name;
                        appName = string.IsNullOrWhiteSpace(appName) ? DefaultAppName : appName;
                        // Dictionary.Add throws on a duplicate key; each key is added once because
                        // only one node is processed.
                        statusInfoData.Add("appName", appName);
                        // Workflow and workflow-subresource sources take priority over the list
                        // order: with sources [other, WORKFLOW], the WORKFLOW one is chosen.
                        var chosenSource = resource?.ResolvedSources?.FirstOrDefault(x => x.Source.Type == DesiredStateConstants.WORKFLOWSUBRESOURCE || x.Source.Type == DesiredStateConstants.WORKFLOW);
                        if (chosenSource != null)
                        {
                            // The returned object carries the same dictionary, already holding
                            // version and appName, and its status code replaces NO_ERROR.
                            var details = await this.GetWorkflowDetails(chosenSource, statusInfoData, version, feedbackEntity.ResourceUuid).ConfigureAwait(false);
                            stepExecution = details;
                        }
                        else
                        {
                            // Records the first source's type, which may be null when there are no
                            // resolved sources.
                            statusInfoData.Add("source", resource?.ResolvedSources?.FirstOrDefault()?.Source?.Type);
                            stepExecution.StatusInfo.Data = statusInfoData;
                        }

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The result is still returned, so callers get a status rather than an exception.
                this.logger.LogError(ex, $"Exception occurred while trying to parse additional info");
            }

            return stepExecution;
        }

        /// <summary>
        /// Always reports VERSION_CONFLICT_RESOLVED_BY_WORKFLOW and adds workflowName and stepName
        /// to the caller's dictionary, looking the workflow up only when the source identifier
        /// parses as a GUID.
        /// </summary>
        private async Task<StepExecutionInfo> GetWorkflowDetails(DesiredStateEntity.ActionSource actionSource, Dictionary<string, string> statusInfoData, string version, System.Guid resourceUuid)
        {
            StepExecutionInfo stepExecution = new StepExecutionInfo
            {
                StatusInfo = new StatusInfo { Code = WorkflowStepStatusCode.VERSION_CONFLICT_RESOLVED_BY_WORKFLOW.GetValue() }
            };
            // Used as-is when the identifier is blank or not a GUID: "workflow" and an empty step
            // name.
            var workflowName = DefaultWorkflowName;
            var stepName = string.Empty;
            var workflowGuid = actionSource.Source?.SourceInfo?.Identifier;

            if (!string.IsNullOrWhiteSpace(workflowGuid) && Guid.TryParse(workflowGuid, out Guid guid))
            {
                var workflowDetails = await this.workflowRepository.GetWorkflowAsync(guid).ConfigureAwait(false);
                workflowName = string.IsNullOrWhiteSpace(workflowDetails.WorkflowName) ? DefaultWorkflowName : workflowDetails.WorkflowName;
                var stepSourceName = actionSource.Source?.SourceInfo?.Name;
                // Fallback step: the first step whose Parameters contain both the version and the
                // resource UUID string, or empty if none does.
                var implicitlyFetchedStepName = workflowDetails.Steps.FirstOrDefault(s => s.Parameters.Contains(version) && s.Parameters.Contains(resourceUuid.ToString()))?.StepName ?? string.Empty;
                // An explicit source name takes precedence over the step found from the
                // parameters.
                stepName = string.IsNullOrWhiteSpace(stepSourceName) ? implicitlyFetchedStepName : stepSourceName;
            }

            statusInfoData.Add("workflowName", workflowName);
            statusInfoData.Add("stepName", stepName);
            stepExecution.StatusInfo.Data = statusInfoData;
            return stepExecution;
        }
    }
}
