using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using EvviNo.Hub.DeviceCommands.Interfaces;
using EvviNo.Hub.DeviceCommands.Utils;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Handles the generic command: its parms carry a device command context (JSON), run by the device command dispatcher.
    /// </summary>
    public class ExecuteGenericCommandHandler : ICommandHandler
    {
        private readonly ICommandDispatcher commandDispatcher;
        private readonly ILogger<ExecuteGenericCommandHandler> logger;

        public ExecuteGenericCommandHandler(ICommandDispatcher commandDispatcher, ILogger<ExecuteGenericCommandHandler> logger)
        {
            this.commandDispatcher = commandDispatcher;
            this.logger = logger;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                var commandContext = JsonConvert.DeserializeObject<CommandContext>(XElement.Parse(commandDetails.CommandPayload).Element("parms")?.Value);
                CommandResult commandResult = await commandDispatcher.ExecuteAsync(commandContext).ConfigureAwait(false);
                logger.LogInformation("Generic command {CommandUdid} finished in state {State}", commandDetails.CommandUdid, commandResult.State);
                return new ExecutionResult { ExecutionStatus = commandResult.Success ? ExecutionStatus.Success : ExecutionStatus.Failure };
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to execute generic command {CommandUdid}", commandDetails.CommandUdid);
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure };
            }
        }
    }
}
