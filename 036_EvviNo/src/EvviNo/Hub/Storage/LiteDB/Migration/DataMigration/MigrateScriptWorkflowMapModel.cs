/*
 * Builds the link table between workflows and scripts from stored workflow steps whose Resource
 * contains Windows10.ExecuteScript, then deletes script data that no link refers to.
 * GetScriptWorkflowMapToPersist derives one workflow/script pair per step from its JSON
 * Parameters. IsMigrationRequired asks whether any derived pair is missing from the stored map.
 * MigrateAsync inserts the missing pairs, then trims the map, script details, execution details
 * and variables to the script ids in the derived pairs. No tables are renamed or dropped, and
 * errors are logged and returned as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Model.Script;
using LiteDB;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Provider.LiteDB;

namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
	public class MigrateScriptWorkflowMapModel : MigrateData<ScriptWorkflowMapModel>
	{
		private readonly ILogger<MigrateScriptWorkflowMapModel> logger;

		public MigrateScriptWorkflowMapModel(IDbContext dbContext, ILogger<MigrateScriptWorkflowMapModel> logger) : base(dbContext)
		{
			this.logger = logger;
		}

		public override bool IsMigrationRequired()
		{
			try
			{
				var workflows = GetDataSetFromTable<WorkflowStepModel>().Find(m => m.Resource.Contains("Windows10.ExecuteScript")).ToList();

				if (!workflows.Any())
				{
					return false;
				}

				var existingData = GetDataSetFromTable<ScriptWorkflowMapModel>().FindAll().ToList();

				// Pairs match only when both the workflow and script Guids are equal, so a script
				// already linked to another workflow still counts as missing.
				return GetScriptWorkflowMapToPersist(workflows).Any(mapEntry => !existingData.Any(m => m.WorkflowUuid == mapEntry.WorkflowUuid && m.ScriptUuid == mapEntry.ScriptUuid));
			}
			catch (Exception exception)
			{
				logger.LogError(exception, "Failed to determine if migration is required for ScriptWorkflowMapModel table");
			}

			return false;
		}

		public override Task<bool> MigrateAsync()
		{
			try
			{
				var workflows = GetDataSetFromTable<WorkflowStepModel>().Find(m => m.Resource.Contains("Windows10.ExecuteScript")).ToList();

				var mapToPersist = GetScriptWorkflowMapToPersist(workflows);

				if (!mapToPersist.Any())
				{
					// With no derived pairs the method stops here, so the trims below never run
					// when no ExecuteScript step yields a pair.
					logger.LogError("No script workflow map to persist.");
					return Task.FromResult(false);
				}

				var scriptWorkflowMapDataSet = GetDataSetFromTable<ScriptWorkflowMapModel>();
				var existingData = scriptWorkflowMapDataSet.FindAll().ToList();

				foreach (var mapEntry in mapToPersist)
				{
					// existingData is read once before the loop, so pairs inserted here are not
					// seen by later checks; GetScriptWorkflowMapToPersist has already removed
					// duplicate pairs.
					if (existingData.Any(m => m.WorkflowUuid == mapEntry.WorkflowUuid && m.ScriptUuid == mapEntry.ScriptUuid))
					{
						//Entry already exists, no point adding again
						continue;
					}
					else
					{
						scriptWorkflowMapDataSet.Insert(mapEntry);
					}
				}

				//Now remove all other workflow and script entries that are not in the workflows
				TrimScriptMap(mapToPersist);
				// The trims run after the inserts and compare only ScriptUuid, so a row survives
				// if its script appears in any derived pair, whatever its workflow.
				TrimScriptDetails(mapToPersist);
				TrimScriptExecution(mapToPersist);
				TrimScriptVariable(mapToPersist);
			}
			catch (Exception exception)
			{
				logger.LogError(exception, "Failed to migrate ScriptWorkflowMapModel table");
				return Task.FromResult(false);
			}

			return Task.FromResult(true);
		}

		private void TrimScriptDetails(IEnumerable<ScriptWorkflowMapModel> mapToPersist)
		{
			var dataSet = GetDataSetFromTable<ScriptDetailsModel>();
			var existingData = dataSet.FindAll().ToList();
			// Details store ScriptUuid as text, so it is compared with each Guid's ToString
			// ignoring case. A row is removed when no derived pair names its script.
			var entriesToRemove = existingData.Where(sd => mapToPersist.All(m => !sd.ScriptUuid.Equals(m.ScriptUuid.ToString(), StringComparison.InvariantCultureIgnoreCase)))
											 .Select(sd => sd.ScriptUuid);

			dataSet.DeleteMany(sd => entriesToRemove.Contains(sd.ScriptUuid));
		}

		private void TrimScriptMap(IEnumerable<ScriptWorkflowMapModel> mapToPersist)
		{
			var dataSet = GetDataSetFromTable<ScriptWorkflowMapModel>();
			var existingData = dataSet.FindAll().ToList();
			// Here both sides are Guids and are compared directly.
			var entriesToRemove = existingData.Where(sm => mapToPersist.All(m => sm.ScriptUuid != m.ScriptUuid))
											 .Select(sm => sm.ScriptUuid);

			dataSet.DeleteMany(sm => entriesToRemove.Contains(sm.ScriptUuid));
		}

		private void TrimScriptExecution(IEnumerable<ScriptWorkflowMapModel> mapToPersist)
		{
			var dataSet = GetDataSetFromTable<ScriptExecutionDetailsModel>();
			var existingData = dataSet.FindAll().ToList();
			var entriesToRemove = existingData.Where(se => mapToPersist.All(m => !se.ScriptUuid.Equals(m.ScriptUuid.ToString(), StringComparison.InvariantCultureIgnoreCase)))
											  .Select(se => se.ScriptUuid);

			dataSet.DeleteMany(se => entriesToRemove.Contains(se.ScriptUuid));
		}

		private void TrimScriptVariable(IEnumerable<ScriptWorkflowMapModel> mapToPersist)
		{
			var dataSet = GetDataSetFromTable<ScriptVariableModel>();
			var existingData = dataSet.FindAll().ToList();
			var entriesToRemove = existingData.Where(sv => mapToPersist.All(m => !sv.ScriptUuid.Equals(m.ScriptUuid.ToString(), StringComparison.InvariantCultureIgnoreCase)))
											  .Select(sv => sv.ScriptUuid);

			dataSet.DeleteMany(sv => entriesToRemove.Contains(sv.ScriptUuid));
		}

		private IEnumerable<ScriptWorkflowMapModel> GetScriptWorkflowMapToPersist(IEnumerable<WorkflowStepModel> steps)
		{
			var mapItems = new List<ScriptWorkflowMapModel>();

			foreach (var step in steps)
			{
				try
				{
					// A step whose Parameters is not valid JSON, or whose ids do not parse as
					// Guids, throws into the catch below and is skipped after logging.
					var parameters = JObject.Parse(step.Parameters);

					foreach (var parameter in parameters)
					{
						//Find the ScriptUuid parameter
						if (parameter.Key.Equals("ScriptUuid", StringComparison.InvariantCultureIgnoreCase))
						{
							var workflowUuid = Guid.Parse(step.WorkflowUuid);
							var scriptUuid = Guid.Parse(parameter.Value.ToString());

							// Example: two steps of the same workflow that both name script S give
							// one pair, because the second step hits this check.
							if (mapItems.Any(m => m.WorkflowUuid == workflowUuid && m.ScriptUuid == scriptUuid))
							{
								//This entry already exists. Most odds are that we also have the associations in the database
								break;
							}

							mapItems.Add(new ScriptWorkflowMapModel()
							{
								WorkflowUuid = workflowUuid,
								ScriptUuid = scriptUuid
							});
							// Only the first ScriptUuid key of a step is used.
							break;
						}
					}
				}
				catch (Exception e)
				{
					logger.LogError(e, "Failed to get script workflow map for workflow uuid {uuid}", step.WorkflowUuid);
				}
			}

			return mapItems;
		}
	}
}
