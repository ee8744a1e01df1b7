/*
 * Handles a device security query by sending two samples in sequence through the sample sender:
 * trusted_platform_poll first, then device_security_info. It does not check the command type, so
 * any command routed here triggers both sends. Success comes back only when both sends finish. If
 * either send throws, the exception is logged and a Fail result with a fixed Logs text is
 * returned.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class QueryDeviceSecurityHandler : ICommandHandler
    {
        private readonly ISampleSender sampleSender;

        private readonly ILogger<QueryDeviceSecurityHandler> logger;

        public QueryDeviceSecurityHandler(ISampleSender sampleSender, ILogger<QueryDeviceSecurityHandler> logger)
        {
            Enforce.NotNull(sampleSender, "Sample Sender cannot be null");
            this.sampleSender = sampleSender;
            this.logger = logger;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                await sampleSender.SendSampleAsync(SampleType.trusted_platform_poll).ConfigureAwait(false);
                // This runs only after the first send has completed. If it throws, the first
                // sample has already gone out but the result is still Fail.
                await sampleSender.SendSampleAsync(SampleType.device_security_info).ConfigureAwait(false);

                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Success
                };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to process QueryDeviceSecurityHandler command");
                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Fail,
                    Logs = "Unable to process QueryDeviceSecurityHandler command"
                };
            }
        }
    }
}
