/*
 * Stores and queries workflows, their steps and step statuses. Each method opens its own storage
 * context from the injected database context and disposes it on return. Workflows are matched by
 * their Uuid string when they are updated or deleted. The status queries load whole tables and
 * join them in memory. Step statuses for a device are read and written through the injected status
 * repository, and the storage context is used there only to look up step definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Core.Model;
using Core.Provider;
namespace Provider.LiteDB {
	using WorkflowStatus = LanvaRen.UEM.WorkflowEngine.WorkflowStatus;
	using WorkflowStepStatus = LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus;
	public class WorkflowProvider : IWorkflowProvider {
		private readonly IDbContext dbContext;
		private readonly IWorkflowStatusRepository workflowStatusRepository;

		public WorkflowProvider(IWorkflowStatusRepository workflowStatusRepository, IDbContext dbContext) {
			this.workflowStatusRepository = workflowStatusRepository;
			this.dbContext = dbContext;
		}

		public async Task<List<WorkflowModel>> GetAllAsync() {
			using var storageContext = this.dbContext.GetAsyncStorageContext();
			return (await storageContext.WorkflowRepository.GetAllAsync()).ToList();
		}

		public async Task<List<WorkflowModel>> GetAllWorkflowsByStatusAsync(WorkflowStatus workflowStatus) {
			using var storageContext = this.dbContext.GetAsyncStorageContext();
			List<WorkflowModel> workflows = (await storageContext.WorkflowRepository.GetAllAsync()).ToList();
			List<WorkflowStatusModel> statuses = (await storageContext.WorkflowStatusRepository.GetAllAsync()).ToList();
			// Inner join on Uuid and WorkflowUuid, so workflows with no status record are dropped,
			// and a workflow with two matching status records appears twice. Statuses are compared
			// as enum name strings.
			return workflows.Join(statuses, workflow => workflow.Uuid, status => status.WorkflowUuid, (workflow, status) => new { workflow, status }).Where(a => a.status.Status == workflowStatus.ToString()).Select(a => a.workflow).ToList();
		}

		public async Task<int> AddAllAsync(IEnumerable<WorkflowModel> workflowModels) {
			using var storageContext = this.dbContext.GetAsyncStorageContext();
			// Returns whatever count the repository's upsert reports, so existing records are
			// overwritten rather than rejected.
			return await storageContext.WorkflowRepository.UpsertManyAsync(workflowModels.ToList());
		}

		public async Task<int> UpdateAsync(IEnumerable<WorkflowModel> workflowModels) {
			using var storageContext = this.dbContext.GetAsyncStorageContext();
			HashSet<string> uuids = workflowModels.Select(p => p.Uuid).ToHashSet();
			// Only stored workflows whose Uuid is among the inputs are loaded, so inputs with no
			// stored match are silently ignored.
			var workflows = (await storageContext.WorkflowRepository.GetManyAsync(p => uuids.Contains(p.Uuid))).ToList();

			foreach (var workflow in workflows) {
				// Input Uuids must be unique, because a duplicate makes Single throw.
				var workflowModel = workflowModels.Single(p => p.Uuid == workflow.Uuid);
				workflow.Name = workflowModel.Name;
				workflow.Uuid = workflowModel.Uuid;
				workflow.Type = workflowModel.Type;
				workflow.Version = workflowModel.Version;
			}
			return await storageContext.WorkflowRepository.UpdateManyAsync(workflows);
		}

		public async Task<int> DeleteAsync(IEnumerable<WorkflowModel> workflowModels) {
			using var storageContext = this.dbContext.GetAsyncStorageContext();
			HashSet<string> uuids = workflowModels.Select(p => p.Uuid).ToHashSet();
			// Inputs whose Uuid is not stored are skipped, and the returned count reflects only
			// the records found.
			var workflows = await storageContext.WorkflowRepository.GetManyAsync(p => uuids.Contains(p.Uuid));
			return await storageContext.WorkflowRepository.DeleteManyAsync(workflows.ToList());

		}

		/// <summary>
		/// Every InProgress step of this workflow on this device is set to Suspended. If no step
		/// already has the requested status, one of the suspended steps receives it instead. The
		/// method returns true without writing anything when no step is in progress.
		/// </summary>
		public async Task<bool> UpdateInProgressStepsToStatus(Guid workflowUuid, Guid deviceUuid, WorkflowStepStatus workflowStepStatus) {
			using var storageContext = this.dbContext.GetAsyncStorageContext();
			IReadOnlyList<DeviceWorkflowStep> stepsInProgress = await this.workflowStatusRepository.GetWorkflowStepsByStatusAsync(workflowUuid, deviceUuid, WorkflowStepStatus.InProgress).ConfigureAwait(false);
			if (stepsInProgress.Any()) {
				foreach (DeviceWorkflowStep deviceWorkflowStep in stepsInProgress) {
					deviceWorkflowStep.Status = WorkflowStepStatus.Suspended;
				}

				// This checks whether some step already holds the target status, in which case all
				// in-progress steps just stay Suspended.
				var successedSteps = await this.workflowStatusRepository.GetWorkflowStepsByStatusAsync(workflowUuid, deviceUuid, workflowStepStatus).ConfigureAwait(false);
				if (!successedSteps.Any()) {
					var stepsToUdate = stepsInProgress.Select(y => y.StepUuid.ToString()).ToList();
					// Step definitions are narrowed to this workflow and to the steps that were in
					// progress. The Uuid strings are compared against Guid.ToString output.
					var workflowSteps = (await storageContext.WorkflowStepRepository.GetAllAsync())?.Where(x => x.WorkflowUuid == workflowUuid.ToString() && stepsToUdate.Contains(x.Uuid));
					var nextSteps = workflowSteps.Select(y => y.Next).ToList();
					// The step picked is the unscoped one that no other candidate names as Next,
					// which is the head of the chain. For example, with A.Next=B and B.Next=C, the
					// next list is {B,C}, so A gets the status and B and C stay Suspended. Single
					// throws if zero or several steps qualify.
					var stepToExecute = workflowSteps.Single(x => string.IsNullOrEmpty(x.Scope) && !nextSteps.Contains(x.Uuid));
					stepsInProgress.First(step => step.StepUuid.ToString() == stepToExecute.Uuid).Status = workflowStepStatus;
				}

				// All in-progress steps are written back in one call, including the one just given
				// the target status.
				return await this.workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(stepsInProgress).ConfigureAwait(false);
			}

			return true;
		}

		/// <summary>
		/// Matches steps to resources by substring. A step belongs to a resource when its Resource
		/// text contains the type and its Parameters text contains the resource Guid string.
		/// </summary>
		public async Task<IReadOnlyCollection<WorkflowStepStatusesForResourceModel>> GetWorkflowStepsForResourcesAsync(IReadOnlyCollection<(Guid ResourceUuid, string Type)> resources) {
			using var storageContext = this.dbContext.GetAsyncStorageContext();

			var workflowStepTable = await storageContext.WorkflowStepRepository.GetAllAsync().ConfigureAwait(false);
			var workflowSteps = workflowStepTable.ToList();

			var workflowStatusTable = await storageContext.WorkflowStepStatusRepository.GetAllAsync().ConfigureAwait(false);
			var workflowStepsStatuses = workflowStatusTable.ToList();

			var workflowStepsForResource = new List<WorkflowStepStatusesForResourceModel>();
			if (resources?.Count > 0 && workflowSteps.Count > 0) {
				// DefaultIfEmpty makes this a left join, so a step with no status still appears
				// and carries the Status of a new WorkflowStepStatusModel. A step with several
				// statuses appears once per status.
				workflowStepsForResource.AddRange(resources.Select(resource => (resource, steps: (from wfs in workflowSteps
																								   from wfss in workflowStepsStatuses.Where(status => status.StepUuid == wfs.Uuid).DefaultIfEmpty(new WorkflowStepStatusModel())
																								   where !string.IsNullOrEmpty(wfs.Resource) && wfs.Resource.Contains(resource.Type) && !string.IsNullOrEmpty(wfs.Parameters) && wfs.Parameters.Contains(resource.ResourceUuid.ToString())
																								   select new WorkflowStepStatusForResourceModel {
																									   WorkflowUuid = wfs.WorkflowUuid,
																									   StepName = wfs.StepName,
																									   Status = wfss.Status
																								   }).ToList()))
				   .Where(a => a.steps.Count > 0)
				   .Select(a => new WorkflowStepStatusesForResourceModel {
					   ResourceUuid = a.resource.ResourceUuid,
					   StepStatuses = a.steps
				   }));
			}

			// Resources with no matching steps are omitted. A null or empty resource list, or an
			// empty step table, yields an empty list.
			return workflowStepsForResource;
		}

		/// <summary>
		/// Returns one flat list for all types. Unlike the per-resource query, this is an inner
		/// join, so steps without a status record are left out. A step whose Resource matches
		/// several types appears once per type.
		/// </summary>
		public async Task<IReadOnlyCollection<WorkflowStepStatusForResourceModel>> GetWorkflowStepsWithStatusForResourceTypesAsync(IEnumerable<string> resourceTypes) {
			using var storageContext = this.dbContext.GetAsyncStorageContext();
			var workflowStepTable = await storageContext.WorkflowStepRepository.GetAllAsync().ConfigureAwait(false);
			var workflowSteps = workflowStepTable.ToList();

			var workflowStepsForResources = new List<WorkflowStepStatusForResourceModel>();

			var workflowStatusTable = await storageContext.WorkflowStepStatusRepository.GetAllAsync().ConfigureAwait(false);
			var workflowStepsStatuses = workflowStatusTable.ToList();

			if (workflowSteps != null && workflowStepsStatuses != null) {
				foreach (var steps in resourceTypes.Select(resource => (resource, steps: (from wfs in workflowSteps
																						  from wfss in workflowStepsStatuses.Where(status => status.StepUuid == wfs.Uuid)
																						  where wfs.Resource?.Contains(resource) ?? false
																						  select new WorkflowStepStatusForResourceModel {
																						  WorkflowUuid = wfs.WorkflowUuid,
																						  StepName = wfs.StepName,
																						  Status = wfss.Status
																						  }).ToList())).Select(a => a.steps)) {
					workflowStepsForResources.AddRange(steps);
				}
			}

			return workflowStepsForResources;
		}
	}
}
