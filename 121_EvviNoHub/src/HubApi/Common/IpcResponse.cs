namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// The agent's answer to an <see cref="IpcEntity"/>.
    /// </summary>
    public class IpcResponse
    {
        public bool IsFailed { get; set; }

        public object Response { get; set; }
    }
}
