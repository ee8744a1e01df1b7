/*
 * Fallback handler for command types with no dedicated handler, which logs the type as unsupported
 * and returns Failed.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Represents the unknown command handler.
    /// </summary>
    public class UnknownCommandHandler : ICommandHandler
    {
        private readonly ILogger<UnknownCommandHandler> logger;

        public UnknownCommandHandler(ILogger<UnknownCommandHandler> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Does no asynchronous work, so the Failed result is wrapped with Task.FromResult, and the
        /// command itself is never carried out.
        /// </summary>
        public Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            this.logger.LogError("UnSupported Command. Command Type : {CommandType}", commandDetails.CommandType);
            return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed });
        }
    }
}
