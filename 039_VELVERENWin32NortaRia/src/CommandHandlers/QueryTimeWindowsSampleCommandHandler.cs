/*
 * Answers a time windows query command by sending an outofservice sample through the sample
 * sender. The result starts as Fail and is set to Success only when the command type matches and
 * the send completes. A different command type leaves Fail and records that type in Logs. An
 * exception from the sender is logged and not rethrown, so the caller gets Fail with Logs unset.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Contains handler to query time windows sample
    /// </summary>
    public class QueryTimeWindowsSampleCommandHandler : ICommandHandler
    {
        private readonly ISampleSender sampleSender;

        private readonly ILogger<QueryTimeWindowsSampleCommandHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryTimeWindowsSampleCommandHandler"/> class.
        /// </summary>
        /// <param name="sampleSender">The sample sender.</param>
        /// <param name="logger">logger.</param>
        public QueryTimeWindowsSampleCommandHandler(ISampleSender sampleSender, ILogger<QueryTimeWindowsSampleCommandHandler> logger)
        {
            this.sampleSender = sampleSender;
            this.logger = logger;
        }

        /// <summary>
        /// Processes the command asynchronous.
        /// </summary>
        /// <param name="commandDetails">The command details.</param>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            ExecutionResult executionResult = new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };
            try
            {
                // The enums are compared as int values, so only a command whose numeric type
                // equals TimeWindows sends the sample.
                if ((int)commandDetails.CommandType == (int)DeviceQueueCommandType.TimeWindows)
                {
                    await sampleSender.SendSampleAsync(SampleType.outofservice).ConfigureAwait(continueOnCapturedContext: false);
                    executionResult.ExecutionStatus = ExecutionStatus.Success;
                }
                else
                {
                    // Interpolation writes the command type's enum name, or its number if it has
                    // no defined name.
                    executionResult.Logs = $"Invalid command type: {commandDetails.CommandType}";
                }
            }
            catch(Exception ex)
            {
                // The exception is not rethrown, so the Fail result prepared at the top is what
                // the caller receives.
                logger.LogError(ex, "Query time windows command failed.");
            }

            return  executionResult;
        }
    }
}
