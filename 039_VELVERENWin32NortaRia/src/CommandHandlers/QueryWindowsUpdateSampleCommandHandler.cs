/*
 * Answers an on-demand Windows update query through the V2 sender. It always sends the operating
 * system update sample first, and then sends a TargetedSystemUpdate sample only if the utility
 * reports that feature enabled. The result starts as Fail and becomes Success once both steps
 * finish without throwing. A mismatched command type records the type in Logs. Exceptions are
 * logged and swallowed, returning Fail.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Utilities.TSU;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Handles Query Windows Update sample.
    /// </summary>
    public class QueryWindowsUpdateSampleCommandHandler : ICommandHandler
    {
        private readonly ISampleSenderV2 sampleSenderV2;
        private readonly ITargetedSystemUpdateUtility targetedSystemUpdateUtility;

        private readonly ILogger<QueryWindowsUpdateSampleCommandHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryWindowsUpdateSampleCommandHandler"/> class.
        /// </summary>
        /// <param name="sampleSenderV2">The sample sender.</param>
        /// <param name="targetedSystemUpdateUtility">The TSU utility.</param>
        /// <param name="logger">logger.</param>
        public QueryWindowsUpdateSampleCommandHandler(ISampleSenderV2 sampleSenderV2, ITargetedSystemUpdateUtility targetedSystemUpdateUtility, ILogger<QueryWindowsUpdateSampleCommandHandler> logger)
        {
            this.sampleSenderV2 = sampleSenderV2;
            this.targetedSystemUpdateUtility = targetedSystemUpdateUtility;
            this.logger = logger;
        }

        /// <summary>
        /// Processes the command asynchronous.
        /// </summary>
        /// <param name="commandDetails">The command details.</param>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            // Fail is the default, so the wrong-type branch and the catch block both return
            // failure without setting the status themselves.
            ExecutionResult executionResult = new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };
            try
            {
                if ((int)commandDetails.CommandType == (int)DeviceQueueCommandType.QueryWindowsUpdate)
                {
                    // This sample goes out before the enabled check. If that check or the second
                    // send throws, this sample has still been sent even though the result reports
                    // Fail.
                    await sampleSenderV2.SendSampleAsync(SampleType.OperatingSystemUpdate).ConfigureAwait(continueOnCapturedContext: false);

                    // When the utility reports false, only one sample is sent and the command
                    // still counts as Success.
                    if (await targetedSystemUpdateUtility.IsTargetedSystemUpdateEnabledAsync().ConfigureAwait(false))
                    {
                        logger.LogDebug("Sending TSU sample during on-demand query from console");
                        await sampleSenderV2.SendSampleAsync(SampleType.TargetedSystemUpdate).ConfigureAwait(continueOnCapturedContext: false);
                    }

                    // This is reached after the operating system sample, and the optional TSU
                    // sample, have been awaited without exception.
                    executionResult.ExecutionStatus = ExecutionStatus.Success;
                }
                else
                {
                    executionResult.Logs = $"Invalid command type: {commandDetails.CommandType}";
                }
            }
            catch (Exception ex)
            {
                // Logs is left unset here, so a failure caused by an exception is told apart from
                // a wrong command type only in the logger output.
                logger.LogError(ex, "Query windows update sample command failed.");
            }

            return executionResult;
        }
    }
}
