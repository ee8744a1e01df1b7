/*
 * Turns silent enrollment arguments into a device queue command and runs it through the command
 * handler the factory picks for that command type. The argument pairs are flattened into a JSON
 * array of "key=value" strings and wrapped in a ProcessCommandEntity of type SilentEnrollment.
 * That entity is passed to the handler, and only the ExecutionStatus of its result is logged and
 * returned.
 */
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.ArgumentHandler
{
    public class SilentEnrollmentArgumentHandler : ISilentEnrollmentArgumentHandler
    {
        private readonly ILogger<SilentEnrollmentArgumentHandler> logger;
        private readonly ICommandHandlerFactory commandHandlerFactory;

        public SilentEnrollmentArgumentHandler(ILogger<SilentEnrollmentArgumentHandler> logger, ICommandHandlerFactory commandHandlerFactory)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(commandHandlerFactory, nameof(commandHandlerFactory));
            this.logger = logger;
            this.commandHandlerFactory = commandHandlerFactory;
        }

        public async Task<ExecutionStatus> HandleSilentEnrollmentAsync(IDictionary<string, string> arguments)
        {
            // Enforce rejects a null or empty argument set before any logging or handler lookup.
            Enforce.NotNullOrEmpty(arguments, nameof(arguments));

            logger.LogInformation("Handling a silent enrollment.");

            // For {enroll: true, image: false} this yields ["enroll=true","image=false"], in the
            // order the dictionary enumerates its pairs.
            var serializedArguments = JsonConvert.SerializeObject(arguments.Select(kvp => $"{kvp.Key}={kvp.Value}"));
            var processCommand = new ProcessCommandEntity()
            {
                CommandPayload = serializedArguments,
                CommandType = DeviceQueueCommandType.SilentEnrollment,
            };
            var result = await this.commandHandlerFactory.CreateObject(processCommand.CommandType).ProcessCommandAsync(processCommand).ConfigureAwait(false);

            this.logger.LogInformation("Silent enrollment process completed. Status: {status}", result.ExecutionStatus);

            return result.ExecutionStatus;
        }
    }
}
