/*
 * WorkflowEngine fronts the workflow API: every public call except registration is passed straight
 * to the actions processor or the trigger processor. RegisterWorkflowAsync reads a feature flag
 * and deserializes the request's JSON definition. It flattens the nested states into one list of
 * WorkflowSteps and saves the result through the repository. Conversion runs in a fixed order:
 * steps are built recursively with step names in Next and in catch targets, then the start step is
 * found by name, and finally every name is rewritten to the target step's UUID. The flag decides
 * how Parallel states are laid out.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Services;

/// <summary>
/// Implementation for the workflow handling class.
/// </summary>
public class WorkflowEngine : IWorkflowEngine
{
    /// <summary>
    /// Only the definition deserialization uses these settings, so null JSON values leave
    /// properties at their defaults. The SerializeObject calls further down pass no settings and
    /// write nulls.
    /// </summary>
    private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

    private readonly IWorkflowRepository workflowRepository;
    private readonly ILogger<WorkflowEngine> logger;
    private readonly IWorkflowTriggerProcessor workflowTriggerProcessor;
    private readonly IWorkflowActionsProcessor workflowActionsProcessor;
    private readonly IWorkflowFeatureFlagProvider workflowFeatureFlagProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowEngine"/> class.
    /// </summary>
    /// <param name="workflowRepository">Workflow repository instance.</param>
    /// <param name="workflowTriggerProcessor">Workflow trigger processor instance.</param>
    /// <param name="workflowActionsProcessor">Workflow actions processor instance.</param>
    /// <param name="workflowFeatureFlagProvider">Workflow feature flag provider instance.</param>
    /// <param name="logger">Logger instance.</param>
    public WorkflowEngine(IWorkflowRepository workflowRepository, IWorkflowTriggerProcessor workflowTriggerProcessor, IWorkflowActionsProcessor workflowActionsProcessor,
        IWorkflowFeatureFlagProvider workflowFeatureFlagProvider, ILogger<WorkflowEngine> logger)
    {
        this.workflowRepository = workflowRepository;
        this.workflowActionsProcessor = workflowActionsProcessor;
        this.workflowTriggerProcessor = workflowTriggerProcessor;
        this.workflowFeatureFlagProvider = workflowFeatureFlagProvider;
        this.logger = logger;
    }

    /// <inheritdoc/>
    public Task<bool> DeleteWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
    {
        return workflowActionsProcessor.DeleteWorkflowAsync(workflowUuid, deviceUuid);
    }

    /// <inheritdoc/>
    public async Task<bool> RegisterWorkflowAsync(WorkflowRequest workflowRequest)
    {
        logger.LogDebug("Registering the workflow {@WorkflowRequest}.", workflowRequest);
        // The flag is read once per registration and passed down through the whole conversion,
        // where it only changes how Parallel states are flattened.
        var workflowRefactorEnabled = await workflowFeatureFlagProvider.IsFeatureEnabled("DesktopWorkflowRefactorFeatueFlag").ConfigureAwait(false);

        // A malformed definition throws here, before anything reaches the repository.
        var workFlowDefinition = JsonConvert.DeserializeObject<WorkflowDefinition>(workflowRequest.Definition, JsonSettings);
        var workflow = ConvertToWorkflow(workflowRequest, workFlowDefinition, workflowRefactorEnabled);

        return await workflowRepository.SaveWorkflowAsync(workflow);
    }

    /// <inheritdoc/>
    public async Task<bool> StartWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
    {
        return await workflowActionsProcessor.StartAsync(workflowUuid, deviceUuid, TriggerSource.DEFAULT, false);
    }

    /// <inheritdoc/>
    public async Task<bool> StartWorkflowAsync(Guid workflowUuid, Guid deviceUuid, TriggerSource triggerSource)
    {
        // Same as the overload above, except the caller chooses the trigger source instead of
        // DEFAULT.
        return await workflowActionsProcessor.StartAsync(workflowUuid, deviceUuid, triggerSource, false);
    }

    /// <inheritdoc/>
    public Task TriggerAllWorkflowsForEventAsync(TriggerEvent triggerEvent, Guid deviceUuid)
    {
        return workflowTriggerProcessor.TriggerAllWorkflowsForEventAsync(triggerEvent, deviceUuid);
    }

    /// <inheritdoc/>
    public async Task<bool> RestartWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
    {
        // Differs from StartWorkflowAsync only by forceRestart being true.
        return await workflowActionsProcessor.StartAsync(workflowUuid, deviceUuid, TriggerSource.DEFAULT, forceRestart: true);
    }

    /// <inheritdoc/>
    public async Task<bool> ResumeBlockedWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
    {
        return await workflowActionsProcessor.ResumeBlockedWorkflowAsync(workflowUuid, deviceUuid);
    }

    /// <inheritdoc/>
    public async Task<bool> ResumeFailedWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
    {
        return await workflowActionsProcessor.ResumeFailedWorkflowAsync(workflowUuid, deviceUuid);
    }

    /// <inheritdoc/>
    public async Task<bool> ResumeInProgressWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
    {
        return await workflowActionsProcessor.ResumeInProgressWorkflowAsync(workflowUuid, deviceUuid).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<bool> ResumeWorkflowAsync(Workflow workflow, Guid deviceUuid, bool workflowRefactorEnabled)
    {
        // The flag comes from the caller here; it is not read from the flag provider as in
        // registration.
        return await workflowActionsProcessor.ResumeWorkflowAsync(workflow, deviceUuid, workflowRefactorEnabled);
    }

    private Workflow ConvertToWorkflow(WorkflowRequest request, WorkflowDefinition workflowDefinition, bool workflowRefactorEnabled)
    {
        var workflow = new Workflow
        {
            WorkflowUuid = request.WorkflowUuid,
            Comment = workflowDefinition.Comment,
            WorkflowName = request.WorkflowName,
            Version = request.Version,
            SchemaVersion = workflowDefinition.Version,
            Steps = ConvertToSteps(workflowDefinition.States, request.WorkflowUuid, workflowRefactorEnabled),
            Type = request.Type
        };

        // Steps holds the whole flattened tree, branch children included, so Single throws if no
        // step, or more than one step anywhere, carries the StartAt name.
        workflow.StartAt = workflow.Steps.Single(s => s.StepName == workflowDefinition.StartAt).StepUuid;

        // This must run after every step, nested ones included, exists, because any Next may name
        // any step in the flat list.
        UpdateNextStepUuids(workflow.Steps);

        return workflow;
    }

    private IReadOnlyList<WorkflowStep> ConvertToSteps(IDictionary<string, BaseState> states, Guid workflowUuid, bool workflowRefactorEnabled, string parentStep = null)
    {
        var steps = new List<WorkflowStep>();
        foreach (var state in states)
        {
            // UUID resolution: an explicit Uuid wins. Otherwise the text after the last "StepId:"
            // in the key is parsed. A key with no marker, such as "Install", splits to itself,
            // fails TryParse and gets a random UUID, so re-registering it yields a different UUID.
            var stepUuid = state.Value.Uuid;
            if (stepUuid == Guid.Empty)
            {
                var stepId = state.Key.Split(new[] { "StepId:" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                if (string.IsNullOrEmpty(stepId) || !Guid.TryParse(stepId, out stepUuid))
                {
                    stepUuid = Guid.NewGuid();
                }
            }
            var step = new WorkflowStep
            {
                StepUuid = stepUuid,
                StepName = state.Key,
                Type = state.Value.Type,
                Next = state.Value.Next,
                End = state.Value.End ?? false,
                WorkflowUuid = workflowUuid,
                Scope = parentStep,
                ExecutionEnvironment = Entity.ExecutionEnvironment.Default, // Default execution environment for steps.
            };
            // The step is added before its specific data is filled in, so a Parallel step precedes
            // its children. The children are appended to this same list, which is why the returned
            // list is the flattened subtree.
            steps.Add(step);

            UpdateStepSpecificData(state.Value, step, steps, workflowUuid, workflowRefactorEnabled);
        }
        return steps.AsReadOnly();
    }

    private void UpdateStepSpecificData(BaseState state, WorkflowStep step, List<WorkflowStep> allSteps, Guid workflowUuid, bool workflowRefactorEnabled)
    {
        // Succeed, Fail and Branch carry no extra data, and a type not listed here also gets
        // nothing.
        switch (state.Type)
        {
            case StateType.Task:
                UpdateTaskStep((Entity.Task)state, step);
                break;
            case StateType.Parallel:
                HandleParallelStep((Entity.Parallel)state, step, allSteps, workflowUuid, workflowRefactorEnabled);
                break;
            case StateType.Choice:
                UpdateChoiceStep((Choice)state, step);
                break;
            case StateType.Wait:
                UpdateWaitStep((Wait)state, step);
                break;
            case StateType.Succeed:
            case StateType.Fail:
            case StateType.Branch:
                break;
        }
    }

    private void UpdateTaskStep(Entity.Task task, WorkflowStep step)
    {
        step.Parameters = JsonConvert.SerializeObject(task.Parameters);
        step.Resource = task.Resource;
        step.Retries = task.Retries;
        step.Catches = task.Catches;
        step.TimeoutSeconds = task.TimeoutSeconds;
        step.TimeWindowPolicy = task.TimeWindowPolicy;
    }

    private void UpdateChoiceStep(Choice choice, WorkflowStep step)
    {
        step.Parameters = JsonConvert.SerializeObject(choice.Choices);
        // Only the default path goes into Next and is later rewritten to a UUID. The targets
        // inside Choices stay as names in the serialized Parameters.
        step.Next = choice.Default; // Default path for the choice when no choice is true.
        step.ExecutionEnvironment = choice.Parameters?.ExecutionEnvironment ?? Entity.ExecutionEnvironment.Default;
    }

    private void UpdateWaitStep(Wait wait, WorkflowStep step)
    {
        // The whole Wait state, not just selected fields, is stored as the step's parameters.
        step.Parameters = JsonConvert.SerializeObject(wait);
        step.TimeWindowPolicy = wait.TimeWindowPolicy;
    }

    private void HandleParallelStep(Entity.Parallel parallelStep, WorkflowStep step, List<WorkflowStep> allSteps, Guid workflowUuid, bool workflowRefactorEnabled)
    {
        // The refactor layout puts branch states directly under the parallel step, with no Branch
        // tracking steps.
        if (workflowRefactorEnabled)
        {
            var childSteps = new List<Guid>();
            foreach (var branch in parallelStep.Branches)
            {

                // Succeed states are dropped. Example: branch {A: Next "Done", Done: Succeed}
                // stores only A, with Next null and End true. Without the loop below,
                // UpdateNextStepUuids would throw on the missing "Done".
                var states = branch.States.Where(s => s.Value.Type != StateType.Succeed).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);                             
                // The flag is passed on, so nested Parallels use this layout too. subSteps also
                // contains descendants appended by nested Parallels, so they appear in Children as
                // well.
                var subSteps = ConvertToSteps(states, workflowUuid, workflowRefactorEnabled, step.StepUuid.ToString());
                var succeedNames = branch.States.Where(s => s.Value.Type == StateType.Succeed).Select(s => s.Key).ToList();
                foreach (var subStep in subSteps.Where(s => s.Next != null && succeedNames.Contains(s.Next)))
                {
                    subStep.Next = null;
                    subStep.End = true;
                }

                allSteps.AddRange(subSteps);

                childSteps.AddRange(subSteps.Select(s => s.StepUuid));
            }

            // Children is a semicolon-joined UUID list, e.g. "a;b".
            step.Children = string.Join<Guid>(";", childSteps.Select(s => s));
            step.Catches = parallelStep.Catches;
        }
        else
        {
            // creating the tracking steps with a uuid 
            var childSteps = new List<Guid>();
            foreach (var branch in parallelStep.Branches)
            {
                // The legacy layout creates one Branch tracking step per branch; its UUID comes
                // from the branch or is random.
                var stepUuid = branch.Uuid == Guid.Empty ? Guid.NewGuid() : branch.Uuid;
                var branchStep = new WorkflowStep
                {
                    StepUuid = stepUuid,
                    StepName = $"{branch.Comment} BanchId:{stepUuid}",
                    Type = StateType.Branch,
                    Next = branch.StartAt,
                    WorkflowUuid = workflowUuid,
                    Scope = step.StepUuid.ToString(),
                };

                allSteps.Add(branchStep);

                // false is passed, so nested Parallels also use the legacy layout, and Succeed
                // states are kept.
                var subSteps = ConvertToSteps(branch.States, workflowUuid, false, branchStep.StepUuid.ToString());

                // Only direct children are kept. Example: a branch with A and a Parallel P
                // containing B gives subSteps [A, P, P's branch step, B], and only A and P carry
                // this branch step's UUID as Scope.
                branchStep.Children = string.Join<Guid>(";", subSteps.Where(s => !string.IsNullOrWhiteSpace(s.Scope) && s.Scope.Equals(branchStep.StepUuid.ToString(), StringComparison.OrdinalIgnoreCase)).Select(s => s.StepUuid));

                allSteps.AddRange(subSteps);

                childSteps.Add(branchStep.StepUuid);
            }

            // The parallel step lists only its Branch tracking steps; each tracking step lists its
            // own children.
            step.Children = string.Join<Guid>(";", childSteps.Select(s => s));
            step.Catches = parallelStep.Catches;
        }
    }

    private void UpdateNextStepUuids(IReadOnlyList<WorkflowStep> allSteps)
    {
        WorkflowStep nextStep;

        foreach (var step in allSteps)
        {
            if (!string.IsNullOrWhiteSpace(step.Next))
            {
                // Lookups use StepName, which is never rewritten, so steps already converted
                // earlier in the loop don't disturb later lookups. A missing or duplicated target
                // name throws.
                nextStep = allSteps.Single(s => s.StepName == step.Next);
                step.Next = nextStep.StepUuid.ToString();
            }

            step.Catches?.ForEach(c => 
            {
                // Catch targets use SingleOrDefault, so an unknown name becomes null instead of
                // throwing. A duplicated name still throws.
                nextStep = allSteps.SingleOrDefault(s => s.StepName == c.Next);
                c.Next = nextStep?.StepUuid.ToString();
            });
        }
    }
}
