namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    /// <summary>
    /// All registry IPC operatons.
    /// </summary>
    public enum IpcRegistryOperationType
    {
        /// <summary>Represents operation to update the registry..</summary>
        Update,

        /// <summary>Represents operation to get the registry value..</summary>
        Get,

        /// <summary>Represents operation to delete the registry..</summary>
        Delete,

        /// <summary>Represents operation to fetch all the registry..</summary>
        GetAll,
        // Names the callers use for the members above.
        Read = Get,
        GetRegistryValue = Get,
        WriteCreateKey = Update,
    }
}
