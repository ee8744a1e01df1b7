using System;
using EvviNo.Hub.DeviceCommands.Commands;
using EvviNo.Hub.DeviceCommands.Utils;

namespace EvviNo.Hub.DeviceCommands.CommandMappers
{
    /// <summary>
    /// Extension helpers that map a transport-level <see cref="CommandContext"/>
    /// into a strongly-typed <see cref="Command"/>.
    /// </summary>
    public static class DeviceCommandMappers
    {
        /// <summary>
        /// Maps a <see cref="CommandContext"/> received from the management
        /// transport into a concrete <see cref="Command"/> instance.
        ///
        /// The command payload (<see cref="CommandContext.Data"/>) is deserialized
        /// into the requested command type. Envelope metadata such as command id,
        /// name, type, subtype, issue time and timeout are copied explicitly.
        /// </summary>
        /// <typeparam name="TCommand">
        /// The target strongly-typed device command.
        /// </typeparam>
        /// <param name="context">
        /// The transport-level command context received from the backend.
        /// </param>
        /// <returns>
        /// A fully initialized device command instance derived from <typeparamref name="TCommand"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="context"/> is <c>null</c>.
        /// </exception>
        public static TCommand ToDeviceCommand<TCommand>(
            this CommandContext context) where TCommand : Command, new()
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            // Deserialize the command-specific payload
            var cmd = context.Data?.ToObject<TCommand>() ?? new TCommand();

            // Copy envelope metadata onto the command
            cmd.CommandId = context.CommandId;
            cmd.Name = context.Name;
            cmd.CommandIdentifierString = context.CommandIdentifierString;
            cmd.Type = context.Type;
            cmd.SubType = context.SubType;
            cmd.IssuedAt = context.IssuedAt;
            cmd.TimeoutInMs = context.TimeoutInMs;

            return cmd;
        }
    }
}
