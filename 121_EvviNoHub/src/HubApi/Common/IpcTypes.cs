using System;

namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// Kinds of an IPC request, by the agent service's numbers (its IpcTypes); combined with | where a request is of
    /// more than one kind.
    /// </summary>
    [Flags]
    public enum IpcTypes
    {
        None = 0,
        // The service's client settings request and reply (its HubPushCommunicationSettings).
        ClientSettings = 32,
        // The settings request as an event to push the reply to; 0 leaves ClientSettings as it is.
        EventTrigger = 0,
    }
}
