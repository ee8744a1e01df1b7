using System;

namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// Kinds of an IPC request; combined with | where a request is of more than one kind.
    /// </summary>
    [Flags]
    public enum IpcTypes
    {
        None = 0,
        ClientSettings = 1,
        EventTrigger = 2,
    }
}
