/*
 * Records PowerShell script runs and builds the per-script report samples sent to the server. A
 * run's response is flattened into an execution record. Later, a sample is built by joining each
 * script's details, variables and latest execution record by uuid string. Script data is also
 * pruned when a workflow no longer needs it. Every public method catches and logs its own
 * exceptions and returns false or an empty or partial list instead of throwing, so callers must
 * check the result rather than rely on an exception.
 */
namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample
{
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Agent.Entity.Script;
    using VELVEREN.Win32.Agent.Entity.Script.Enums;
    using VELVEREN.Win32.Utilities.Extensions;
    using Core.Model;
    using Core.Provider;
    using Core.Provider.Scripts;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Script Data handler for script data.
    /// </summary>
    public class ScriptDataHandler : IHandleScriptData
    {
        /// <summary>
        /// The script execution details provider.
        /// </summary>
        private readonly IScriptExecutionDetailsProvider scriptExecutionDetailsProvider;
        /// <summary>
        /// Details, variables and execution records are kept by separate providers keyed by the
        /// script uuid string. GetScriptSampleDataAsync joins them, and
        /// DeleteScriptsForWorkflowAsync uses the workflow map provider to decide which scripts the
        /// other three should drop.
        /// </summary>
        private readonly IScriptDetailsProvider scriptDetailsProvider;
        private readonly IScriptVariableProvider scriptVariableProvider;
        private readonly IScriptWorkflowMapProvider scriptWorkflowMapProvider;

        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILogger<ScriptDataHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptDataHandler"/> class.
        /// </summary>
        /// <param name="scriptExecutionDetailsProvider">Script provider.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="scriptDetailsProvider">Script Details provider</param>
        /// <param name="scriptVariableProvider">Script Variable provider</param>
        /// <param name="scriptWorkflowMapProvider">Script Workflow Map provider</param>
        public ScriptDataHandler(IScriptExecutionDetailsProvider scriptExecutionDetailsProvider, ILogger<ScriptDataHandler> logger, IScriptDetailsProvider scriptDetailsProvider,
            IScriptVariableProvider scriptVariableProvider, IScriptWorkflowMapProvider scriptWorkflowMapProvider)
        {
            Enforce.NotNull(scriptExecutionDetailsProvider, nameof(scriptExecutionDetailsProvider));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(scriptDetailsProvider, nameof(scriptDetailsProvider));
            Enforce.NotNull(scriptVariableProvider, nameof(scriptVariableProvider));
            Enforce.NotNull(scriptWorkflowMapProvider, nameof(scriptWorkflowMapProvider));

            this.scriptExecutionDetailsProvider = scriptExecutionDetailsProvider;
            this.logger = logger;
            this.scriptDetailsProvider = scriptDetailsProvider;
            this.scriptVariableProvider = scriptVariableProvider;
            this.scriptWorkflowMapProvider = scriptWorkflowMapProvider;
        }

        /// <summary>
        /// Save script execution in local db.
        /// </summary>
        /// <param name="scriptUuid">Script Uuid.</param>
        /// <param name="response">script execution response.</param>
        /// <returns>True if the details were saved.</returns>
        public async Task<bool> SaveScriptExecutionDetailAsync(Guid scriptUuid, PowershellExecutionResponse response)
        {
            bool result = false;
            try
            {
                // Interpolating two null or empty error strings still stores a single space in
                // ExecutionErrors. The exit code is stored as text and parsed back with
                // int.TryParse when samples are built. LastExecutionTime is the moment of saving,
                // and it is what the 15-day filter in GetScriptExecutionDetailAsync compares
                // against.
                var scriptExecutionModel = new ScriptExecutionDetailsModel()
                {
                    ScriptUuid = scriptUuid.ToString(),
                    ExecutionErrors = $"{response.Errors} {response.TerminatingError}",
                    ExecutionResult = response.ExitCode.ToString(),
                    ExecutionLogs = GetLogOutput(response),
                    ExecutionStatus = MapToScriptStatus(response.ExecutionStatus).ToString(),
                    ExecutionTime = response.ExecutionTime,
                    LastExecutionTime = DateTime.UtcNow
                };

                var saveResult = await this.scriptExecutionDetailsProvider.SaveExecutionDetailsAsync(scriptExecutionModel);
                // Only a positive count from the provider counts as saved, so zero affected rows
                // returns false, the same as a logged exception.
                result = saveResult > 0;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to save script execution details for {scriptUuid}", scriptUuid);
            }

            return result;
        }

        /// <summary>
        /// Gets sample data for script.
        /// </summary>
        /// <param name="scriptUuids">Script uuids.</param>
        /// <returns>List of <see cref="ScriptSample"/>.</returns>
        public async Task<List<ScriptSample>> GetScriptSampleDataAsync(IEnumerable<Guid> scriptUuids)
        {
            var scriptSamples = new List<ScriptSample>();
            try
            {
                // The three bulk reads are independent but awaited one after another. scriptUuids
                // is enumerated by each of them and again by the loop, so a lazy sequence is
                // re-evaluated every time.
                var scriptDetails = await scriptDetailsProvider.GetScriptDataAsync(scriptUuids).ConfigureAwait(false);
                var scriptVariables = await scriptVariableProvider.GetScriptVariableInfoAsync(scriptUuids).ConfigureAwait(false);
                var scriptExectionDetails = await scriptExecutionDetailsProvider.GetScriptExecutionDetailAsync(scriptUuids).ConfigureAwait(false);

                // The loop runs over the requested uuids, not over the rows returned. A uuid
                // without a details row is logged and skipped, so the result can be shorter than
                // the input. Matching ignores case because Guid.ToString yields lowercase while
                // stored strings may not be.
                foreach (var scriptUuid in scriptUuids)
                {
                    var scriptDetail = scriptDetails?.FirstOrDefault(sd => sd.ScriptUuid.Equals(scriptUuid.ToString(), StringComparison.InvariantCultureIgnoreCase));
                    // This yields null when the variable provider returned null, and an empty list
                    // when the script simply has no variables.
                    var scriptVariableInfo = scriptVariables?.Where(sv => sv.ScriptUuid.Equals(scriptUuid.ToString(), StringComparison.InvariantCultureIgnoreCase))
                            .Select(s => new ScriptVariableInfo()
                            {
                                Name = s.Name,
                                Value = s.Value
                            }).ToList();
                    var scriptExecutionDetail = scriptExectionDetails?.FirstOrDefault(sd => sd.ScriptUuid.Equals(scriptUuid.ToString(), StringComparison.InvariantCultureIgnoreCase));

                    if (scriptDetail != null)
                    {
                        // A script with details but no execution record gets ExecutionTime 0,
                        // LastExecutedTimeStamp 0, ReturnCode -1 and Status "NoRun". A stored
                        // result of "3" gives ReturnCode 3, while "abc" gives -1. ToUniversalTime
                        // treats a Local or Unspecified value as local time before the
                        // Unix-seconds conversion, so a time 100 seconds after the epoch in UTC
                        // yields 100.
                        scriptSamples.Add(new ScriptSample()
                        {
                            ScriptUuid = scriptUuid.ToString(),
                            ScriptVersion = scriptDetail.VersionUuid ?? string.Empty,
                            Name = scriptDetail.Name ?? string.Empty,
                            ScriptVariableInfo = scriptVariableInfo,
                            ExecutionTime = scriptExecutionDetail?.ExecutionTime ?? 0,
                            LastExecutedTimeStamp = scriptExecutionDetail == null ? 0 : new DateTimeOffset(scriptExecutionDetail.LastExecutionTime.ToUniversalTime()).ToUnixTimeSeconds(),
                            LogUuid = scriptUuid.ToString().GenerateReverseGuidFromString(),
                            ReturnCode = int.TryParse(scriptExecutionDetail?.ExecutionResult, out int code) ? code : -1,
                            Status = scriptExecutionDetail?.ExecutionStatus ?? ScriptStatus.NoRun.ToString()
                        });
                    }
                    else
                    {
                        this.logger.LogError("Script details not found for script {uuid}, details : {details}", scriptUuid, scriptDetail);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while getting sample data for script {@scriptUuids}.", scriptUuids);
            }

            return scriptSamples;
        }

        /// <summary>
        /// Gets script sample data for all scripts.
        /// </summary>
        /// <returns>List of <see cref="ScriptSample"/>.</returns>
        public async Task<List<ScriptSample>> GetAllScriptSampleDataAsync()
        {
            // The Select is lazy, so each Guid.Parse runs only when GetScriptSampleDataAsync
            // enumerates the sequence, inside its try block. A failure of GetAllScriptUuidAsync
            // itself is not caught here and reaches the caller.
            var scriptUuids = await scriptDetailsProvider.GetAllScriptUuidAsync().ConfigureAwait(false);

            return await GetScriptSampleDataAsync(scriptUuids.Select(s => Guid.Parse(s))).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the script execution details.
        /// </summary>
        /// <param name="scriptUuid">The script uuid.</param>
        /// <returns>Script execution details.</returns>
        public async Task<List<ScriptExecutionDetailsModel>> GetScriptExecutionDetailAsync(string scriptUuid = "")
        {
            List<ScriptExecutionDetailsModel> scriptExecutionDetailModel = new List<ScriptExecutionDetailsModel>();

            try
            {
                // An empty or whitespace uuid, which is the default, means every known script. In
                // that case only records saved within the last 15 days are returned. For example,
                // a record saved 16 days ago is left out, and a script with no record is skipped.
                if (string.IsNullOrWhiteSpace(scriptUuid))
                {
                    DateTime cutoffDate = DateTime.UtcNow.AddDays(-15);
                    var listOfScriptUuidToDelete = await scriptDetailsProvider.GetAllScriptUuidAsync();
                    foreach (var script in listOfScriptUuidToDelete)
                    {
                        // Each script triggers its own provider call, awaited in turn, so the cost
                        // grows with the number of scripts.
                        var scriptDetailModel = await this.scriptExecutionDetailsProvider.GetScriptExecutionDetailAsync(script).ConfigureAwait(false);
                        if (scriptDetailModel != null && scriptDetailModel.LastExecutionTime >= cutoffDate)
                        {
                            scriptExecutionDetailModel.Add(scriptDetailModel);
                        }
                    }
                }
                else
                {
                    // A specific uuid returns its record regardless of age, or an empty list when
                    // none exists.
                    var model = await this.scriptExecutionDetailsProvider.GetScriptExecutionDetailAsync(scriptUuid).ConfigureAwait(false);
                    if (model != null)
                    {
                        scriptExecutionDetailModel.Add(model);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to get script execution details for {scriptUuid}", scriptUuid);
            }

            return scriptExecutionDetailModel;
        }

        /// <summary>
        /// Clean Script data for workflow.
        /// </summary>
        /// <param name="workflowUuid">Workflow uuid.</param>
        /// <returns>True if success.</returns>
        public async Task<bool> DeleteScriptsForWorkflowAsync(Guid workflowUuid)
        {
            try
            {
                // The workflow's maps are read before they are deleted, because they are the only
                // source of which scripts the workflow used. After the deletion, any map still
                // found for a script must belong to another workflow. Reversing these two calls
                // would leave nothing to iterate.
                var scriptWorkflowMaps = await scriptWorkflowMapProvider.GetAllWorkflowMapAsync(workflowUuid).ConfigureAwait(false);
                await scriptWorkflowMapProvider.DeleteWorkflowMapAsync(workflowUuid).ConfigureAwait(false);

                var scriptsTodelete = new List<Guid>();
                foreach (var scriptUuid in scriptWorkflowMaps.Select(m => m.ScriptUuid))
                {
                    // Suppose script A is mapped to workflows W1 and W2, and script B only to W1.
                    // Deleting W1 leaves A's W2 map, so A is kept, while B has no maps left and is
                    // queued for deletion.
                    var mapData = await scriptWorkflowMapProvider.GetAllScriptMapAsync(scriptUuid).ConfigureAwait(false);
                    if (!mapData.Any())
                    {
                        scriptsTodelete.Add(scriptUuid);
                    }
                }

                if (scriptsTodelete.Count > 0)
                {
                    // The three deletions run concurrently, and WhenAll waits for all of them. If
                    // one fails, the exception is caught below and false is returned, but the
                    // others may already have removed their rows.
                    await Task.WhenAll(new List<Task>()
                    {
                        this.scriptVariableProvider.DeleteScriptVariablesAsync(scriptsTodelete),
                        this.scriptDetailsProvider.DeleteScriptDetailsAsync(scriptsTodelete),
                        this.scriptExecutionDetailsProvider.DeleteScriptExecutionDetailsAsync(scriptsTodelete)
                    }).ConfigureAwait(false);
                }

                // True is also returned when the workflow had no maps or every script is still
                // used elsewhere.
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while deleting scripts data for workflow : {@workflowUuid}.", workflowUuid);
            }

            return false;
        }

        /// <summary>
        /// Returns log output from script execution response.
        /// </summary>
        /// <param name="response">Script execution response.</param>
        /// <returns>Formated script execution response.</returns>
        private static string GetLogOutput(PowershellExecutionResponse response)
        {
            // The error text comes first, then a newline, then the result text. A response with no
            // errors and no results therefore yields just "\n".
            var builder = GetErrorString(response);
            builder = builder + "\n" + GetResultOutput(response);
            return builder;
        }

        /// <summary>
        /// Gets ststus of result from execution response.
        /// </summary>
        /// <param name="response">Powershell command execution response.</param>
        /// <returns>Output from execution result.</returns>
        private static string GetResultOutput(PowershellExecutionResponse response)
        {
            var output = string.Empty;
            // The header is added only when there is at least one result, and each result is
            // followed by its own newline. For example, results "a" and "b" give the header, then
            // "a\n", then "b\n".
            if (response.Results != null && response.Results.Any())
            {
                output += "This is result of script execution : \n";
                output = response.Results.Aggregate(output, (current, result) => current + (result + "\n"));
            }

            return output;
        }

        /// <summary>
        /// Gets Error string from response.
        /// </summary>
        /// <param name="response">Powershell command execution response.</param>
        /// <returns>Error string from response.</returns>
        private static string GetErrorString(PowershellExecutionResponse response)
        {
            var errorString = string.Empty;

            // The terminating error section always precedes the non-terminating errors section.
            // Whitespace-only values are treated as absent.
            if (!string.IsNullOrWhiteSpace(response.TerminatingError))
            {
                errorString += "Script Execution Stopped due to following error : \n" + response.TerminatingError;
            }

            if (!string.IsNullOrWhiteSpace(response.Errors))
            {
                errorString += "These errors occurred while executing script : \n" + response.Errors;
            }

            return errorString;
        }

        /// <summary>
        /// Maps ExecutionStatus to ScriptStatus.
        /// </summary>
        /// <param name="status">Execution status.</param>
        /// <returns>Script ststus.</returns>
        private ScriptStatus MapToScriptStatus(VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus status) =>
            status switch
            {
                VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus.Completed => ScriptStatus.Success,
                VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus.Failed => ScriptStatus.Failed,
                VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus.NotCompleted => ScriptStatus.NotCompleted,
                VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus.TimedOut => ScriptStatus.TimedOut,
                _ => ScriptStatus.NoRun,
            };
    }
}
