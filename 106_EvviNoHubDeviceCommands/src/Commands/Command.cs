namespace EvviNo.Hub.DeviceCommands.Commands
{
    /// <summary>
    /// Base of the strongly-typed device commands: the envelope metadata of the <see cref="Utils.CommandContext"/> it was mapped from.
    /// </summary>
    public abstract class Command
    {
        public Guid CommandId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string CommandIdentifierString { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string SubType { get; set; } = string.Empty;
        public DateTimeOffset IssuedAt { get; set; }
        public int TimeoutInMs { get; set; }
    }
}
