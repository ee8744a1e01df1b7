/*
 * Handles an app-list query by asking the V2 sample sender to send an app-inventory sample and
 * mapping its boolean to SUCCEEDED or FAILED; an exception is logged and also yields FAILED.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class AppListQueryHandler : ICommandHandler
    {
        private readonly ISampleSenderV2 sampleSenderV2;
        private readonly ILogger<AppListQueryHandler> logger;

        public AppListQueryHandler(ISampleSenderV2 sampleSenderV2, ILogger<AppListQueryHandler> logger)
        {
            this.logger = logger;
            this.sampleSenderV2 = sampleSenderV2;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                // The sender's true or false is the only success signal; nothing from the command
                // payload is read.
                var result = await sampleSenderV2.SendSampleAsync(SampleType.AppInventory).ConfigureAwait(false);

                return new ExecutionResult
                {
                    ExecutionStatus = result ? ExecutionStatus.SUCCEEDED : ExecutionStatus.FAILED
                };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, " Unable to process applist command ");
            }
            // Reached only after an exception, since the try block always returns.
            return new ExecutionResult
            {
                ExecutionStatus = ExecutionStatus.FAILED
            };
        }
    }
}
