/*
 * Runs a log collection command by handing the raw command payload to the log helper, which pushes
 * the logs and supplies the execution result. Whatever the outcome, the REST client is disposed
 * afterwards. A failure while disposing is only logged, so it cannot replace the result already
 * computed.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Unified.Rest;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Business.Events.LogCollection;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// The diagnostic command handler class
    /// </summary>
    /// <seealso cref="ICommandHandler" />
    public class DiagnosticCommandHandler : ICommandHandler
    {
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger<DiagnosticCommandHandler> logger;
        private readonly ILogHelper logHelper;

        public DiagnosticCommandHandler(ILogger<DiagnosticCommandHandler> logger, IUemSecureRestClient restClient, ILogHelper logHelper)
        {
            this.restClient = restClient;
            this.logger = logger;
            this.logHelper = logHelper;
        }

        /// <summary>
        /// Processes the command asynchronous.
        /// </summary>
        /// <param name="commandDetails">The command details.</param>
        /// <returns>
        /// Execution result
        /// </returns>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            this.logger.LogInformation("Received log collection command");
            // Starts as Successful so that, if PushLogsAsync throws, this same object can be
            // returned with its status switched to Failed. On a normal return it is replaced by
            // the helper's own result.
            LogExecutionResult executionResult = new LogExecutionResult { ExecutionStatus = ExecutionStatus.Successful };
            try
            {
                // CommandPayload is passed through without parsing; interpreting it is left
                // entirely to the log helper.
                executionResult = await this.logHelper.PushLogsAsync(commandDetails.CommandPayload).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Device Diagnosis failed.");
                executionResult.ExecutionStatus = ExecutionStatus.Failed;
            }
            finally
            {
                // Disposal has its own try block so that an exception here, including an invalid
                // cast if the client does not implement IDisposable, is logged instead of escaping
                // the finally block.
                try
                {
                    ((IDisposable)this.restClient)?.Dispose();
                    this.logger.LogInformation("Retreive log task completed successfully");
                }
                catch (Exception exception)
                {
                    this.logger.LogError(exception, "Exception occurred while trying to delete the zip files.");
                }
            }

            return executionResult;
        }
    }
}
