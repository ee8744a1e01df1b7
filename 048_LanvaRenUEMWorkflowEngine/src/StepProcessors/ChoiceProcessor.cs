/*
 * Evaluates a choice step. It reads the rule list from the step parameters, merges device state
 * and the step's execution data into one JSON document, and asks the choice executor to test each
 * rule in order. The first matching rule routes to the workflow step whose name equals that rule's
 * Next. If no rule matches, the step's own Next GUID is the fallback, or else the workflow ends.
 * Schema version 1 workflows, and device-only contexts whose rules need user context, are rejected
 * before any device state is fetched.
 */
namespace LanvaRen.UEM.WorkflowEngine.StepProcessors
{
    using LanvaRen.UEM.WorkflowEngine.Entity;
    using LanvaRen.UEM.WorkflowEngine.Extensions;
    using LanvaRen.UEM.WorkflowEngine.Interfaces.DeviceState;
    using LanvaRen.UEM.WorkflowEngine.Services;
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using LanvaRen.UEM.WorkflowEngine.Factories;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::Microsoft.Extensions.Logging;
    using Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class ChoiceProcessor : IStepProcessor
    {
        private readonly IDeviceStateProvider provider;
        private readonly ILogger<ChoiceProcessor> logger;
        private readonly IServiceFactory serviceFactory;
        private readonly IDeviceContextProvider deviceContextProvider;

        public ChoiceProcessor(
            IDeviceStateProvider provider,
            ILogger<ChoiceProcessor> logger,
            IServiceFactory serviceProvider,
            IDeviceContextProvider deviceContextProvider)
        {
            this.provider = provider;
            this.logger = logger;
            this.serviceFactory = serviceProvider;
            this.deviceContextProvider = deviceContextProvider;
        }

        public async Task<WorkflowStepExecutionResult> ProcessAsync(WorkflowStep workflowStep, StepExecutionContext context, Workflow workflow, bool workflowRefactorEnabled = false)
        {
            // Checked before the parameters are read, so a schema 1 workflow fails at once with
            // NoChoiceMatched whatever its rules are.
            if (workflow.SchemaVersion.Equals("1"))
            {
                return WorkflowStepExecutionResult.Failed(WorkflowStepStatusCode.CHOICE_PROCESS_FAILED_WORKFLOW_SCHEMA_VERSION_1_NOT_SUPPORTED, ExecutionErrorCode.NoChoiceMatched);
            }

            // Parsing happens outside the try block, so malformed parameters throw to the caller
            // instead of producing a condition-evaluation failure.
            var choices = JsonConvert.DeserializeObject<List<ChoiceRule>>(
                    workflowStep.Parameters, new ChoiceRuleConverter());
            
            var deviceContext = await this.deviceContextProvider.GetCurrentExecutionContextAsync();

            if (deviceContext == Enums.DeviceContext.DeviceOnly)
            {
                // Every rule must set the flag explicitly to true, and a null value counts as
                // false. An empty rule list passes, because All returns true on an empty sequence.
                bool allChoiceRuleNotToIncludeDeviceContext = choices.All(x => x.EvaluateConditionEvenWithoutUserContext.HasValue && x.EvaluateConditionEvenWithoutUserContext.Value);
                if (!allChoiceRuleNotToIncludeDeviceContext)
                {
                    return WorkflowStepExecutionResult.ConditionEvaluationBlocked(
                        WorkflowStepStatusCode.USER_CONTEXT_FOR_CONDITION_EVALUATION_ABSENT);
                }
            }

            // Pass on the retrieved state with the choice rule to evaluate the conditions.
            var deviceState = await this.provider.GetManyDevicesAsync(new List<Guid>() { context.ContextIdentifier }, deviceContext, new[] { "application", "sensor" });
            // Builds an object with device_state and/or execution_context keys, depending on which
            // inputs are non-null, and the choice executor evaluates the rules against it.
            var choiceData = this.GetChoiceData(deviceState, context.Data);
            var choiceDomainService = this.serviceFactory.GetInstance<IChoiceExecutor>();

            try
            {
                foreach (ChoiceRule choiceRule in choices)
                {
                    this.logger.LogDebug("Evaluating choice:{Variable} step:{StepName} workflow:{WorkflowUuid}", choiceRule.Variable, workflowStep.StepName, workflow.WorkflowUuid);
                    var conditionMatched = await choiceDomainService.ExecuteChoiceAsync(choiceData, choiceRule, context);
                    if (conditionMatched)
                    {
                        // Rules name their target by StepName, while the default Next is a GUID.
                        // Single throws if no step, or more than one step, has that name, and the
                        // catch below turns that into a condition runtime failure.
                        var choiceRuleNextStep = workflow.Steps.Single(p => p.StepName == choiceRule.Next);
                        var result = WorkflowStepExecutionResult.Next();
                        result.NextStepToExecute = choiceRuleNextStep.StepUuid;
                        return result;
                    }
                }

                this.logger.LogWarning("Conditions for the step:{StepName} in workflow:{WorkflowUuid} were not met", workflowStep.StepName, workflow.WorkflowUuid);
                // Reached when no rule matched, which includes an empty rule list.
                return this.ReturnConditionNotMetResult(workflow, workflowStep, context.Data);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occurred while evaluating conditions for the step:{StepName} in workflow:{WorkflowUuid}", workflowStep.StepName, workflow.WorkflowUuid);
                // Any exception from rule evaluation or from the target lookup ends the workflow
                // with CONDITION_RUNTIME_FAILURE and stores the exception message in
                // ExecutionLogs.
                return WorkflowStepExecutionResult.FailedWithConditionEvaluationFailure(
                    new StepExecutionInfo
                    {
                        StatusInfo = new StatusInfo { Code = WorkflowStepStatusCode.CONDITION_RUNTIME_FAILURE.GetValue() },
                        ExecutionLogs = ex.Message
                    }, 
                    context.Data);
            }
        }

        private JToken GetChoiceData(JToken deviceState, JToken contextData)
        {
            // Stays null when both inputs are null, so the executor then receives a null token.
            JObject choiceData = null;
            if (deviceState != null)
            {
                choiceData = new JObject(new JProperty("device_state", deviceState));
            }

            if (contextData != null)
            {
                var executionContextProperty = new JProperty("execution_context", contextData);
                if (choiceData == null)
                {
                    choiceData = new JObject(executionContextProperty);
                }
                else
                {
                    choiceData.Add(executionContextProperty);
                }
            }

            return choiceData;
        }

        private WorkflowStepExecutionResult ReturnConditionNotMetResult(Workflow workflow, WorkflowStep workflowStep, JToken contextData)
        {
            WorkflowStepExecutionResult executeResult = null;
            // Check if there is a default next step. If not, end the workflow.
            var defaultNextStep = workflow.Steps.FirstOrDefault(p =>
                                   !string.IsNullOrWhiteSpace(workflowStep.Next) &&
                                   Guid.TryParse(workflowStep.Next, out var id) &&
                                   p.StepUuid.Equals(id));

            // A Next that is null, blank or not a GUID finds no step, so the workflow ends. A Next
            // GUID equal to some step's StepUuid sends execution to that step instead.
            if (defaultNextStep != null)
            {
                // Output is null on this path, while the ending path below passes the context data
                // through as output.
                executeResult = WorkflowStepExecutionResult.ConditionNotMet(null);
                executeResult.NextStepToExecute = defaultNextStep.StepUuid;
            }
            else
            {
                executeResult = WorkflowStepExecutionResult.ConditionNotMet(contextData);
                executeResult.EndWorkflow = true;
            }

            return executeResult;
        }
    }
}
