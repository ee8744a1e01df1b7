/*
 * Migrates workflow configurations from the concrete WorkflowConfigRepository to the
 * WorkflowConfigStoreProvider in the Provider.LiteDB namespace, saving them one at a time rather
 * than as a batch.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Provider.LiteDB;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class WorkflowConfigStoreUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly WorkflowConfigRepository sqlLiteWorkflowConfigRepository;
		private readonly WorkflowConfigStoreProvider workflowConfigStoreProvider;
		private readonly ILogger<WorkflowConfigStoreUpgradeProvider> logger;

		public WorkflowConfigStoreUpgradeProvider(
						WorkflowConfigRepository sqlLiteWorkflowConfigRepository,
						WorkflowConfigStoreProvider workflowConfigStoreProvider,
						ILogger<WorkflowConfigStoreUpgradeProvider> logger)
		{
			this.sqlLiteWorkflowConfigRepository = sqlLiteWorkflowConfigRepository;
			this.workflowConfigStoreProvider = workflowConfigStoreProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// LoadAllConfig is called with default(TriggerType) as its argument; the result is
			// materialised with ToList so its Count can be logged and it can then be iterated.
			var workflowConfigRepositories = sqlLiteWorkflowConfigRepository.LoadAllConfig(default(TriggerType)).ToList();
			if (workflowConfigRepositories != null && workflowConfigRepositories.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for WorkflowConfig : {count}", workflowConfigRepositories.Count);
				foreach (var workflowConfigRepository in workflowConfigRepositories)
				{
					// Each save is awaited before the next starts, so configs are written
					// sequentially in list order; an exception stops the loop and leaves the
					// remaining configs unsaved.
					await workflowConfigStoreProvider.SaveWorkflowConfigAsync(workflowConfigRepository);
				}
			}
			else
			{
				logger.LogDebug("No entries found for WorkflowConfig");
			}
		}
	}
}
