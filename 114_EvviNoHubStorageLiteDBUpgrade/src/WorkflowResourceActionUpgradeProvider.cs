/*
 * Copies workflow resource actions from the concrete WorkflowResourceActionProvider into the
 * IWorkflowResourceActionProvider store through one AddOrUpdateResourceActionsAsync call, logging
 * the number of entries or that none were found.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class WorkflowResourceActionUpgradeProvider : IStorageUpgradeProvider
	{
		/// <summary>
		/// Read-only here: entries are copied out of it and never removed.
		/// </summary>
		private readonly WorkflowResourceActionProvider sqlLiteWorkflowResourceActionProvider;
		private readonly IWorkflowResourceActionProvider workflowResourceActionProvider;
		private readonly ILogger<WorkflowResourceActionUpgradeProvider> logger;

		public WorkflowResourceActionUpgradeProvider(
			WorkflowResourceActionProvider sqlLiteWorkflowResourceActionProvider,
						IWorkflowResourceActionProvider workflowResourceActionProvider,
						ILogger<WorkflowResourceActionUpgradeProvider> logger)
		{
			this.sqlLiteWorkflowResourceActionProvider = sqlLiteWorkflowResourceActionProvider;
			this.workflowResourceActionProvider = workflowResourceActionProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// GetAllResourceActions is a synchronous read of the whole set; null or zero entries
			// skip the add-or-update, so an empty source makes no write at all.
			var workflowResourceActions = sqlLiteWorkflowResourceActionProvider.GetAllResourceActions();
			if (workflowResourceActions != null && workflowResourceActions.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for WorkflowResourceAction : {count}", workflowResourceActions.Count);
				await workflowResourceActionProvider.AddOrUpdateResourceActionsAsync(workflowResourceActions);
			}
			else
			{
				logger.LogDebug("No entries found for WorkflowResourceAction");
			}
		}
	}
}
