namespace EvviNo.Hub.DeviceCommands.Utils
{
    /// <summary>
    /// Represents coarse-grained command execution state.
    /// </summary>
    public enum CommandState
    {
        Received,
        Completed,
        Failed,
        PartiallyCompleted
    }

}
