using EvviNo.Hub.DeviceCommands.Utils.StatusCodesUtils;

namespace EvviNo.Hub.DeviceCommands.Utils
{
    /// <summary>
    /// Represents the result of a command execution, including its state and status code.
    /// </summary>
    public class CommandResult
    {
        public CommandStatusCode StatusCode { get; set; } = StatusCodes.GeneralStatusCodes.NoResultEmitted;

        public Guid CommandId { get; set; }

        public bool Success => State == CommandState.Completed;

        public CommandState State { get; set; }

        public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.UtcNow;

        public Dictionary<string, object> Properties { get; set; } = new();
    }
}
