/*
 * Carries a command's id, routing identifier, JSON payload and timeout from the dispatcher to its
 * handler.
 */
using Newtonsoft.Json.Linq;


namespace EvviNo.Hub.DeviceCommands.Utils
{
    /// <summary>
    /// Represents a command context with metadata and data for execution.
    /// </summary>
    public class CommandContext
    {
        public Guid CommandId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string CommandIdentifierString { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string SubType { get; set; } = string.Empty;
        public JToken Data { get; set; } = new JObject();
        public DateTimeOffset IssuedAt { get; set; }
        /// <summary>
        /// 0 means no timeout in CommandHandlerBase; any other value is milliseconds until the
        /// handler's token cancels.
        /// </summary>
        public int TimeoutInMs { get; set; }
    }
}
