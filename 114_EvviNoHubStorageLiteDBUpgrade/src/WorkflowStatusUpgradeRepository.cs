/*
 * Migrates device workflow statuses, and for each one its step statuses, from the Provider.SqlLite
 * repository to the Provider.LiteDB repository. Each workflow status is written first, then its
 * steps are fetched by workflow and device UUID and written after their Input and Output are
 * cleared. The whole migration runs inside one try block, so any failure is logged and swallowed,
 * and the task returned by UpgradeAsync completes without an exception.
 */
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class WorkflowStatusUpgradeRepository : IStorageUpgradeProvider
	{
		private readonly Provider.SqlLite.WorkflowStatusRepository sqlLiteWorkflowStatusRepository;
		private readonly Provider.LiteDB.WorkflowStatusRepository workflowStatusRepository;
		private readonly ILogger<WorkflowStatusUpgradeRepository> logger;

		public WorkflowStatusUpgradeRepository(
						Provider.SqlLite.WorkflowStatusRepository sqlLiteWorkflowStatusRepository,
						Provider.LiteDB.WorkflowStatusRepository workflowStatusRepository,
						ILogger<WorkflowStatusUpgradeRepository> logger)
		{
			this.sqlLiteWorkflowStatusRepository = sqlLiteWorkflowStatusRepository;
			this.workflowStatusRepository = workflowStatusRepository;
			this.logger = logger;
		}
		public Task UpgradeAsync()
		{
			return UpgradeWorkflowStatusAndWorkflowStepStatusAsync();
		}

		private async Task UpgradeWorkflowStatusAndWorkflowStepStatusAsync()
		{
			try
			{
				var workflowStatusModels = sqlLiteWorkflowStatusRepository.GetWorkflowStatus().ToList();
				if (workflowStatusModels != null && workflowStatusModels.Count > 0)
				{
					logger.LogDebug("Number of rows migrated for WorkflowStatus : {count}", workflowStatusModels.Count);
					foreach (DeviceWorkflow workflowStatusModel in workflowStatusModels)
					{
						await workflowStatusRepository.AddOrUpdateWorkflowStatusAsync(workflowStatusModel).ConfigureAwait(false);
						// Steps are looked up for each workflow using that workflow's WorkflowUuid
						// and DeviceUuid, with null as the third argument.
						var deviceWorkflowSteps = await sqlLiteWorkflowStatusRepository
								.GetWorkflowStepsStatusesAsync(workflowStatusModel.WorkflowUuid, workflowStatusModel.DeviceUuid, null)
								.ConfigureAwait(false);
						if (deviceWorkflowSteps != null && deviceWorkflowSteps.Count > 0)
						{
							// Each step's Input and Output are set to default(JToken), which is
							// null because JToken is a class; this happens before the step
							// statuses are saved.
							deviceWorkflowSteps.ToList()
								.ForEach((DeviceWorkflowStep workflowStepStatus) =>
								{
									workflowStepStatus.Input = default(JToken);
									workflowStepStatus.Output = default(JToken);
								});
							logger.LogDebug("Number of rows migrated for WorkflowStepStatus : {count}", deviceWorkflowSteps.Count);
							await workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(deviceWorkflowSteps).ConfigureAwait(false);
						}
					}
				}
				else
				{
					logger.LogDebug("No entries found for WorkflowStatus");
				}
			}
			catch (Exception ex)
			{
				// The catch sits outside the loop, so a failure partway through leaves earlier
				// workflows and steps written and skips every one after it.
				logger.LogError(ex, "Exception caught while migrating workflowstatus.");
			}
		}
	}
}
