/*
 * Reads workflows, workflow statuses, stored steps and step statuses from an async storage
 * context, merges them into status models, and writes back status info and reported times.
 * GetAllWorkflowStatusAsync left-joins each workflow with its status records and each stored step
 * with its step statuses. For every workflow it then resolves each step's next-step name and
 * orders the steps by walking the definition graph through OrderStepsByDefinition and
 * GetSuccessorUuids. Each public method opens its own storage context in a using block, so nothing
 * but the injected db context is shared between calls. The update methods load matching records,
 * change one field in memory and upsert them as a batch.
 */
namespace Provider.LiteDB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine;
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using LanvaRen.UEM.WorkflowEngine.Extensions;
    using Core.Model;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Storage.Common;
    using Storage.Contexts;
    using Storage.Repositories;
    using EvviNo.Hub.Logging;

    /// <inheritdoc />
    public class WorkflowStatusProvider : IWorkflowStatusProvider
    {
        /// <summary>
        /// Step types are compared case-insensitively in GetSuccessorUuids. Choice steps take
        /// branch targets from their Parameters JSON, while Parallel and Branch steps take them
        /// from Children.
        /// </summary>
        private const string ChoiceStepType = "Choice";
        private const string ParallelStepType = "Parallel";
        private const string BranchStepType = "Branch";
        /// <summary>
        /// Splits the Children string into child uuids. For example, "a; b;;c" splits into "a", "
        /// b" and "c" once empty entries are removed, and trimming then gives a, b and c.
        /// </summary>
        private const char ChildrenSeparator = ';';

        /// <summary>
        /// The only source of storage contexts; each public method asks it for a fresh one.
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStatusProvider"/> class.
        /// </summary>
        /// <param name="dbContext">Database context.</param>
        public WorkflowStatusProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <inheritdoc />
        public async Task<List<WorkflowStatusModel>> GetAllWorkflowStatusAsync()
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Whole tables are loaded into memory, and the joins below run as LINQ to Objects.
                var workflows = (await storageContext.WorkflowRepository.GetAllAsync()).ToList();
                var statuses = (await storageContext.WorkflowStatusRepository.GetAllAsync()).ToList();

                // SelectMany with DefaultIfEmpty is a left outer join. A workflow with no status
                // record still appears, with a blank placeholder that maps to NotApplicable. A
                // workflow with two status records yields two entries.
                var workflowList = workflows.SelectMany(
                    wf => statuses.Where(status => status.WorkflowUuid == wf.Uuid).DefaultIfEmpty(new WorkflowStatusModel()),
                    (wf, wfs) => new WorkflowStatusModel
                    {
                        WorkflowUuid = wf.Uuid,
                        WorkflowName = wf.Name,
                        Version = wf.Version,
                        Status = string.IsNullOrEmpty(wfs.Status) ? WorkflowStatus.NotApplicable.ToString() : wfs.Status,
                        LastModifiedOn = wfs.LastModifiedOn,
                        Type = wf.Type,
                        ReportedAt = wfs.ReportedAt
                    }).ToList();

                // Steps of all workflows are loaded once and filtered per workflow inside the loop
                // below.
                var workflowSteps = (await storageContext.WorkflowStepRepository.GetAllAsync().ConfigureAwait(false)).ToList();
                var workflowStepsStatuses = (await storageContext.WorkflowStepStatusRepository.GetAllAsync().ConfigureAwait(false)).ToList();

                // The same left join for steps. The anonymous type keeps the step Uuid and
                // WorkflowUuid so the loop can filter by workflow and match each step to its
                // definition.
                var steps = workflowSteps.SelectMany(
                    wfs => workflowStepsStatuses.Where(status => status.StepUuid == wfs.Uuid).DefaultIfEmpty(new WorkflowStepStatusModel()),
                    (wfs, wfss) => new
                    {
                        wfs.Uuid,
                        wfs.WorkflowUuid,
                        StepName = wfs.StepName,
                        Status = string.IsNullOrEmpty(wfss.Status) ? WorkflowStepStatus.NotApplicable.ToString() : wfss.Status,
                        StatusInfo = wfss.StepStatusInfo,
                        LastModifiedOn = wfss.LastModifiedOn,
                        wfss.ReportedAt
                    }).ToList();

                foreach (var workflow in workflowList)
                {
                    // If the join produced several entries for one workflow, each of them finds
                    // the same definition here.
                    var workflowDefinition = workflows.FirstOrDefault(wfd => wfd.Uuid == workflow.WorkflowUuid);
                    var definitionSteps = workflowDefinition?.WorkflowSteps;

                    // Steps with an empty uuid are dropped, and duplicates are grouped
                    // case-insensitively so only the first is kept. Without the grouping,
                    // ToDictionary would throw on a repeated key.
                    var uniqueDefinitionSteps = (definitionSteps ?? Enumerable.Empty<WorkflowStepModel>())
                        .Where(defStep => !string.IsNullOrEmpty(defStep.Uuid))
                        .GroupBy(defStep => defStep.Uuid, StringComparer.OrdinalIgnoreCase);
                    var definitionByUuid = uniqueDefinitionSteps
                        .ToDictionary(group => group.Key, group => group.First(), StringComparer.OrdinalIgnoreCase);

                    // These are the stored step records from WorkflowStepRepository, matched to
                    // the definition's WorkflowSteps by uuid.
                    var individualSteps = steps
                        .Where(x => x.WorkflowUuid == workflow.WorkflowUuid)
                        .Select(status => new WorkflowStepModel
                        {
                            Uuid = status.Uuid,
                            Status = status.Status,
                            StepName = status.StepName,
                            StepStatusInfo = status.StatusInfo,
                            LastModifiedOn = status.LastModifiedOn,
                            Next = ResolveNextStepName(definitionByUuid, status.Uuid),
                            ReportedAt = status.ReportedAt
                        })
                        .ToList();

                    // Order the workflow steps by their placement in the workflow definition (a walk from the start step following
                    // the next step and fan-out references) rather than by name.
                    workflow.Steps.AddRange(OrderStepsByDefinition(workflowDefinition, definitionByUuid, individualSteps));
                }

                return workflowList;
            }
        }

        /// <summary>
        /// Resolves the name of the step that a given status step leads to, based on its position in the workflow definition.
        /// </summary>
        /// <param name="definitionByUuid">The workflow definition steps indexed by step uuid.</param>
        /// <param name="stepUuid">The uuid of the status step.</param>
        /// <returns>The name of the next step, or <c>null</c> when the step is the end of the workflow or cannot be resolved.</returns>
        private static string ResolveNextStepName(
            IReadOnlyDictionary<string, WorkflowStepModel> definitionByUuid,
            string stepUuid)
        {
            // Next holds a uuid that is looked up again, but the method returns a name. For
            // example, if step A has Next set to B's uuid and B is named "Install", the result is
            // "Install". Any broken link gives null, and so does A.End being true, even when Next
            // is set.
            if (string.IsNullOrEmpty(stepUuid) ||
                !definitionByUuid.TryGetValue(stepUuid, out var definitionStep) ||
                definitionStep.End ||
                string.IsNullOrEmpty(definitionStep.Next) ||
                !definitionByUuid.TryGetValue(definitionStep.Next, out var nextStep))
            {
                return null;
            }

            return nextStep.StepName;
        }

        /// <summary>
        /// Orders the workflow's status steps by the placement of their matching steps in the workflow definition.
        /// The definition is walked from the workflow's start step, following the <c>next</c> reference of regular steps and the
        /// branch references of Choice / Parallel / Branch steps. Statuses that cannot be matched to a definition step are
        /// appended at the end in name order. If the definition cannot be resolved, the steps are ordered by name; if ordering
        /// fails, the steps keep their incoming order.
        /// </summary>
        /// <param name="definition">The workflow definition that contains the ordering information.</param>
        /// <param name="definitionByUuid">The workflow definition steps indexed by step uuid.</param>
        /// <param name="steps">The status steps to order.</param>
        /// <returns>The steps ordered by their placement in the workflow definition.</returns>
        private static List<WorkflowStepModel> OrderStepsByDefinition(
            WorkflowModel definition,
            IReadOnlyDictionary<string, WorkflowStepModel> definitionByUuid,
            List<WorkflowStepModel> steps)
        {
            // Zero or one step needs no ordering. A null list becomes an empty one so the caller's
            // AddRange always gets a list.
            if (steps == null || steps.Count <= 1)
            {
                return steps ?? new List<WorkflowStepModel>();
            }

            try
            {
                // Computed first because it is both the fallback order and the order used for
                // leftover steps. Ties on name are broken by uuid, so the result does not depend
                // on the incoming order.
                var nameOrdered = steps
                    .OrderBy(step => step.StepName, StringComparer.OrdinalIgnoreCase)
                    .ThenBy(step => step.Uuid, StringComparer.OrdinalIgnoreCase)
                    .ToList();

                if (definition == null || definitionByUuid.Count == 0)
                {
                    return nameOrdered;
                }

                // Index the status steps by the definition step uuid they were created from.
                var statusByUuid = new Dictionary<string, WorkflowStepModel>(StringComparer.OrdinalIgnoreCase);
                // When two statuses share a uuid, only the first is indexed. Later ones are never
                // reached by the walk and end up in the name-ordered tail.
                foreach (var step in steps)
                {
                    if (!string.IsNullOrEmpty(step.Uuid) && !statusByUuid.ContainsKey(step.Uuid))
                    {
                        statusByUuid[step.Uuid] = step;
                    }
                }

                // added ensures no status object is appended twice across the three phases below.
                // visited stops the walk from revisiting a uuid, which also ends loops in cyclic
                // definitions.
                var ordered = new List<WorkflowStepModel>(steps.Count);
                var added = new HashSet<WorkflowStepModel>();
                var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // Choice branches name their target by step name rather than uuid, and this map
                // translates names to uuids. If two steps share a name, the first one enumerated
                // wins.
                var uuidByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var definitionStep in definitionByUuid.Values)
                {
                    if (!string.IsNullOrEmpty(definitionStep.StepName) && !uuidByName.ContainsKey(definitionStep.StepName))
                    {
                        uuidByName[definitionStep.StepName] = definitionStep.Uuid;
                    }
                }

                // Depth-first walk with an explicit stack, starting at the definition's StartAt
                // uuid.
                var pending = new Stack<string>();
                pending.Push(definition.StartAt);

                while (pending.Count > 0)
                {
                    var stepUuid = pending.Pop();
                    // visited.Add returns false for a uuid already seen, so a step reached by two
                    // paths is placed only at its first visit.
                    if (string.IsNullOrEmpty(stepUuid) || !visited.Add(stepUuid))
                    {
                        continue;
                    }

                    // A reference to a uuid missing from the definition, such as a dangling child,
                    // is skipped without following anything from it.
                    if (!definitionByUuid.TryGetValue(stepUuid, out var definitionStep))
                    {
                        continue;
                    }

                    // Definition steps that have no status record are still walked through, so
                    // their successors get placed.
                    if (statusByUuid.TryGetValue(stepUuid, out var status) && added.Add(status))
                    {
                        ordered.Add(status);
                    }

                    // Successors of an End step are not followed even if Next is set, which
                    // matches ResolveNextStepName.
                    if (definitionStep.End)
                    {
                        continue;
                    }

                    var successors = GetSuccessorUuids(definitionStep, uuidByName);
                    // Pushing in reverse makes the steps pop in list order. With successors [B1,
                    // B2, N], B1 and everything reachable from it are placed before B2. N comes
                    // after both branches unless a branch reaches it first.
                    for (int index = successors.Count - 1; index >= 0; index--)
                    {
                        pending.Push(successors[index]);
                    }
                }

                // Defend against malformed definitions: append any definition step that was not reached from the start step.
                if (definition.WorkflowSteps != null)
                {
                    foreach (var definitionStep in definition.WorkflowSteps)
                    {
                        // Walks the definition's own list order. Null entries and definition steps
                        // without a status are skipped.
                        if (string.IsNullOrEmpty(definitionStep?.Uuid) || !statusByUuid.TryGetValue(definitionStep.Uuid, out var status))
                        {
                            continue;
                        }

                        if (added.Add(status))
                        {
                            ordered.Add(status);
                        }
                    }
                }

                // added.Add is used as the filter, so it records and selects in one step. The
                // leftovers are statuses with no uuid, uuids unknown to the definition, or
                // duplicate uuids, and they are appended in name order.
                foreach (var step in nameOrdered.Where(added.Add))
                {
                    ordered.Add(step);
                }

                return ordered;
            }
            catch (Exception ex)
            {
                // Any failure while ordering is logged, and the caller still receives every step
                // in its incoming order.
                Log.Logger.LogError(ex, "Failed to order workflow steps for workflow {WorkflowUuid}; returning original step order.", definition?.Uuid);
                return steps;
            }
        }

        /// <summary>
        /// Gets the uuids of the steps a definition step leads to, resolving Choice branch names to their step uuids.
        /// </summary>
        /// <param name="definitionStep">The workflow definition step.</param>
        /// <param name="uuidByName">Mapping from step name to step uuid.</param>
        /// <returns>The uuids of the successor steps.</returns>
        private static List<string> GetSuccessorUuids(WorkflowStepModel definitionStep, IReadOnlyDictionary<string, string> uuidByName)
        {
            // Branch or child targets are added before Next, so the walk places all branches ahead
            // of the step that follows the fan-out.
            var successors = new List<string>();

            // Parameters is read as a JSON array whose items carry a Next property holding a step
            // name.
            if (string.Equals(definitionStep.Type, ChoiceStepType, StringComparison.OrdinalIgnoreCase) &&
                !string.IsNullOrEmpty(definitionStep.Parameters))
            {
                JArray choices = null;
                try
                {
                    // A parse failure is only logged. choices stays null, and Next below is still
                    // added.
                    choices = JsonConvert.DeserializeObject<JArray>(definitionStep.Parameters);
                }
                catch (JsonException ex)
                {
                    Log.Logger.LogWarning(ex, "Could not parse Choice step parameters for step {StepUuid}; skipping its branch targets.", definitionStep.Uuid);
                }

                if (choices != null)
                {
                    foreach (var choice in choices)
                    {
                        // Branch names that are missing from uuidByName are silently dropped.
                        var branchNext = choice?["Next"]?.ToString();
                        if (!string.IsNullOrEmpty(branchNext) &&
                            uuidByName.TryGetValue(branchNext, out var branchUuid) &&
                            !string.IsNullOrEmpty(branchUuid))
                        {
                            successors.Add(branchUuid);
                        }
                    }
                }
            }
            else if (string.Equals(definitionStep.Type, ParallelStepType, StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(definitionStep.Type, BranchStepType, StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(definitionStep.Children))
                {
                    // Children already hold uuids, so no name lookup is needed here.
                    var children = definitionStep.Children.Split(new[] { ChildrenSeparator }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var child in children)
                    {
                        var childUuid = child.Trim();
                        if (!string.IsNullOrEmpty(childUuid))
                        {
                            successors.Add(childUuid);
                        }
                    }
                }
            }

            // Added for every step type, including Choice, where it follows the branch targets.
            if (!string.IsNullOrEmpty(definitionStep.Next))
            {
                successors.Add(definitionStep.Next);
            }

            return successors;
        }

        /// <inheritdoc />
        public async Task<WorkflowStatusModel> GetWorkflowStatusAsync(Guid workflowUuid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Guid.ToString gives the lowercase hyphenated form. The comparisons below use
                // exact string equality, so stored uuids must be in that form to match.
                var workflowUuidString = workflowUuid.ToString();
                var workflows = (await storageContext.WorkflowRepository.GetManyAsync(wf => wf.Uuid == workflowUuidString)).ToList();
                // All status records are loaded, and matching happens in the in-memory join below.
                var statuses = (await storageContext.WorkflowStatusRepository.GetAllAsync()).ToList();

                // The same left join as in GetAllWorkflowStatusAsync. Only the first pairing is
                // kept, so extra status records for the workflow are ignored.
                var workflowStatus = workflows.SelectMany(
                    wf => statuses.Where(status => status.WorkflowUuid == wf.Uuid).DefaultIfEmpty(new WorkflowStatusModel()),
                    (wf, wfs) => new WorkflowStatusModel
                    {
                        WorkflowUuid = wf.Uuid,
                        WorkflowName = wf.Name,
                        Version = wf.Version,
                        Status = string.IsNullOrEmpty(wfs.Status) ? WorkflowStatus.NotApplicable.ToString() : wfs.Status,
                        LastModifiedOn = wfs.LastModifiedOn,
                        Type = wf.Type,
                        ReportedAt = wfs.ReportedAt
                    }).FirstOrDefault();

                // An unknown workflow uuid returns null before any step tables are read.
                if (workflowStatus == null)
                {
                    return null;
                }

                var workflowSteps = (await storageContext.WorkflowStepRepository.GetManyAsync(wfs => wfs.WorkflowUuid == workflowUuidString)).ToList();
                var workflowStepsStatuses = (await storageContext.WorkflowStepStatusRepository.GetAllAsync()).ToList();

                // Unlike GetAllWorkflowStatusAsync, these steps stay in join order and carry no
                // Uuid or Next.
                var individualSteps = workflowSteps.SelectMany(
                   wfs => workflowStepsStatuses.Where(status => status.StepUuid == wfs.Uuid).DefaultIfEmpty(new WorkflowStepStatusModel()),
                   (wfs, wfss) => new
                   {
                       WorkflowUuid = wfs.WorkflowUuid,
                       StepName = wfs.StepName,
                       Status = string.IsNullOrEmpty(wfss.Status) ? WorkflowStepStatus.NotApplicable.ToString() : wfss.Status,
                       StatusInfo = wfss.StepStatusInfo,
                       LastModifiedOn = wfss.LastModifiedOn,
                       wfss.ReportedAt
                   }).ToList();

                workflowStatus.Steps.AddRange(individualSteps
                    .Select(status => new WorkflowStepModel
                    {
                        Status = status.Status,
                        StepName = status.StepName,
                        StepStatusInfo = status.StatusInfo,
                        LastModifiedOn = status.LastModifiedOn,
                        ReportedAt = status.ReportedAt
                    }));

                return workflowStatus;
            }
        }

        /// <inheritdoc />
        public async Task ClearStepStatusInfoAsync(string productCode, WorkflowStatus workflowStatus, WorkflowStepStatusCode workflowStepStatusCode, string resource = "lordadex:activity:Windows10.InstallApplication")
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Step statuses are matched by comparing their Status string with the name of the
                // workflowStatus enum value.
                var workflowStepStatuses = (await storageContext.WorkflowStepStatusRepository.GetManyAsync(w => w.Status == workflowStatus.ToString()).ConfigureAwait(false)).ToList();
                // Narrows the list to statuses whose info, parsed by GetStatusInfo, carries the
                // code obtained from workflowStepStatusCode.GetValue().
                workflowStepStatuses = workflowStepStatuses.Where(w => w.StepStatusInfo.GetStatusInfo().Code == workflowStepStatusCode.GetValue()).ToList();

                // Keeps steps that have the given resource and a workflow uuid that is neither
                // empty nor the empty Guid. Each step's Parameters is parsed as dynamic JSON, and
                // its ProductCode is compared case-insensitively with productCode.
                var filteredStepUuids = (await storageContext.WorkflowStepRepository.GetManyAsync(w => w.Resource == resource && !string.IsNullOrEmpty(w.WorkflowUuid) && w.WorkflowUuid != Guid.Empty.ToString()).ConfigureAwait(false)).ToList()
                                    .Where(step => string.Equals(JsonConvert.DeserializeObject<dynamic>(step.Parameters).ProductCode.ToString(), productCode, StringComparison.InvariantCultureIgnoreCase)).Select(wfs => wfs.Uuid).ToList();

                // Only statuses that pass both the status-code filter and the product filter are
                // cleared.
                workflowStepStatuses = workflowStepStatuses.Where(wfs => filteredStepUuids.Contains(wfs.StepUuid)).ToList();

                foreach (var wfs in workflowStepStatuses)
                {
                    // Set to an empty string, not null.
                    wfs.StepStatusInfo = string.Empty;
                }

                // Runs even when nothing matched, in which case an empty batch is passed.
                await storageContext.WorkflowStepStatusRepository.UpsertManyAsync(workflowStepStatuses).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public async Task UpdateReportedAtAsync(IEnumerable<string> workflowUuids, IEnumerable<string> stepUuids, DateTime reportedAt)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // The workflow and step uuid lists are applied independently, so a step status is
                // updated even when its workflow uuid is not in workflowUuids.
                var statuses = (await storageContext.WorkflowStatusRepository.GetManyAsync(wf => workflowUuids.Contains(wf.WorkflowUuid)).ConfigureAwait(false)).ToList();
                var stepStatuses = (await storageContext.WorkflowStepStatusRepository.GetManyAsync(wfs => stepUuids.Contains(wfs.StepUuid)).ConfigureAwait(false)).ToList();

                foreach (var status in statuses)
                {
                    status.ReportedAt = reportedAt;
                }

                foreach (var stepStatus in stepStatuses)
                {
                    stepStatus.ReportedAt = reportedAt;
                }

                // Workflow statuses are written first, then step statuses, each as its own upsert
                // call.
                await storageContext.WorkflowStatusRepository.UpsertManyAsync(statuses).ConfigureAwait(false);
                await storageContext.WorkflowStepStatusRepository.UpsertManyAsync(stepStatuses).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public async Task UpdateStepStatusInfoAsync(IEnumerable<string> stepNames, string statusInfo)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var workflows = await storageContext.WorkflowRepository.GetAllAsync().ConfigureAwait(false);
                // Names are matched exactly across every workflow, so a step name used in two
                // workflows updates the statuses in both.
                var stepUuids = workflows.SelectMany(wfs => wfs.WorkflowSteps.Where(step => stepNames.Contains(step.StepName)).Select(filteredStep => filteredStep.Uuid));

                var workflowStepStatuses = (await storageContext.WorkflowStepStatusRepository.GetManyAsync(wfs => stepUuids.Contains(wfs.StepUuid)).ConfigureAwait(false)).ToList();

                foreach (var workflowStepStatus in workflowStepStatuses)
                {
                    // Replaces the whole status info with the given value rather than merging into
                    // it.
                    workflowStepStatus.StepStatusInfo = statusInfo;
                }

                await storageContext.WorkflowStepStatusRepository.UpsertManyAsync(workflowStepStatuses).ConfigureAwait(false);
            }
        }
    }
}
