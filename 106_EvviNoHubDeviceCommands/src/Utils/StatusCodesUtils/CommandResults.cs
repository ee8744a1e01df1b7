namespace EvviNo.Hub.DeviceCommands.Utils.StatusCodesUtils
{
    /// <summary>
    /// Utility class to create instances of CommandResult.
    /// </summary>
    /// <remarks>
    /// This class provides methods to create different types of CommandResult based on the command's state and status.
    /// </remarks>
    public static class CommandResults
    {
        /// <summary>
        /// Creates a new instance of CommandResult with the specified parameters.
        /// </summary>
        /// <param name="commandId">The ID of the command.</param>
        /// <param name="statusCode">The status code of the command result.</param>
        /// <returns>A new instance of CommandResult.</returns>
        public static CommandResult Completed(Guid commandId, CommandStatusCode statusCode, Dictionary<string, object>? properties = null)
        {
            return Create(commandId, statusCode, CommandState.Completed, properties);
        }

        /// <summary>
        /// Creates a new instance of CommandResult with the specified parameters.
        /// </summary>
        /// <param name="commandId">The ID of the command.</param>
        /// <param name="statusCode">The status code of the command result.</param>
        /// <returns>A new instance of CommandResult.</returns>
        public static CommandResult PartiallyCompleted(Guid commandId, CommandStatusCode statusCode, Dictionary<string, object>? properties = null)
        {
            return Create(commandId, statusCode, CommandState.PartiallyCompleted, properties);
        }

        /// <summary>
        /// Creates a new instance of CommandResult with the specified parameters.
        /// </summary>
        /// <param name="commandId">The ID of the command.</param>
        /// <param name="statusCode">The status code of the command result.</param>
        /// <returns>A new instance of CommandResult.</returns>
        public static CommandResult Received(Guid commandId, CommandStatusCode statusCode, Dictionary<string, object>? properties = null)
        {
            return Create(commandId, statusCode, CommandState.Received, properties);
        }

        /// <summary>
        /// Creates a new instance of CommandResult with the specified parameters.
        /// </summary>
        /// <param name="commandId">The ID of the command.</param>
        /// <param name="statusCode">The status code of the command result.</param>
        /// <returns>A new instance of CommandResult.</returns>
        public static CommandResult Failed(Guid commandId, CommandStatusCode statusCode, Dictionary<string, object>? properties = null)
        {
            return Create(commandId, statusCode, CommandState.Failed, properties);
        }

        private static CommandResult Create(Guid commandId, CommandStatusCode statusCode, CommandState commandState, Dictionary<string, object>? properties = null)
        {
            return new CommandResult
            {
                CommandId = commandId,
                StatusCode = statusCode,
                State = commandState,
                Properties = properties ?? new Dictionary<string, object>()
            };
        }

    }
}
