namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// A request sent to the agent over IPC.
    /// </summary>
    public class IpcEntity
    {
        public IpcTypes IpcTypes { get; set; }

        public object RequestObject { get; set; }
    }
}
