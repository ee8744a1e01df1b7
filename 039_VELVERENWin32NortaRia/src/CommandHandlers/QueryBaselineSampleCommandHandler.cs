/*
 * Answers a baseline query command by sending baseline sample data through one of two reporting
 * paths, chosen by whether the baseline helper says baselines can be applied with no user session.
 * The result starts as Fail and becomes Success only after the chosen send completes. A command of
 * another type leaves Fail with a message in Logs, and any exception is logged and also yields
 * Fail.
 */
using LanvaRen.UEM.DesiredStateManagement;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.BaselineGPO.Interface;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using static EvviNo.Hub.Common.Constants;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Handles Query Baseline Sample.
    /// </summary>
    public class QueryBaselineSampleCommandHandler : ICommandHandler
    {
        private readonly ISampleSender sampleSender;

        private readonly ILogger<QueryBaselineSampleCommandHandler> logger;

        private readonly IBaselineSampleV2Reporter baselineSampleV2Reporter;

        private readonly IBaselineHelper baselineHelper;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryBaselineSampleCommandHandler" /> class.
        /// </summary>
        /// <param name="sampleSender">The sample sender.</param>
        /// <param name="logger">logger.</param>
        /// <param name="baselineSampleV2Reporter">baseline sample reporter.</param>
        /// <param name="baselineHelper">baseline helper.</param>
        public QueryBaselineSampleCommandHandler(ISampleSender sampleSender, ILogger<QueryBaselineSampleCommandHandler> logger, IBaselineSampleV2Reporter baselineSampleV2Reporter, IBaselineHelper baselineHelper)
        {
            this.sampleSender = sampleSender;
            this.logger = logger;
            this.baselineSampleV2Reporter = baselineSampleV2Reporter;
            this.baselineHelper = baselineHelper;
        }
        #endregion

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            // Starting at Fail means every path that does not reach the success assignment returns
            // a failure with no extra code, including the wrong-type path and any exception from
            // the helper or a sender.
            ExecutionResult executionResult = new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };

            try
            {
                // Both enums are cast to int, so the match is by numeric value across the two enum
                // types.
                if ((int)commandDetails.CommandType == (int)DeviceQueueCommandType.QueryBaseline)
                {
                    // If the helper returns true, the V2 reporter sends samples tagged with the
                    // BaselineQueryCommand source name; if it returns false, the older sender
                    // sends a single BaselineStatus sample.
                    if (await baselineHelper.CanApplyBaselinesWithNoUserSessionAsync().ConfigureAwait(continueOnCapturedContext: false))
                    {
                        // The source is passed as the enum member's name string, not its numeric
                        // value.
                        await baselineSampleV2Reporter.SendBaselineSamples(BaselineSampleSource.BaselineQueryCommand.ToString()).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    else
                    {
                        await sampleSender.SendSampleAsync(SampleType.BaselineStatus).ConfigureAwait(continueOnCapturedContext: false);
                    }

                    // This is reached only after the awaited send returns without throwing.
                    executionResult.ExecutionStatus = ExecutionStatus.Success;
                }
                else
                {
                    executionResult.Logs = $"Invalid command type: {commandDetails.CommandType}";
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller sees Fail with Logs left unset.
                logger.LogError(ex, "Query baseline sample command failed.");
            }

            return executionResult;
        }
    }
}
