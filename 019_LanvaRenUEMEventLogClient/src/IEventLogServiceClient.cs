namespace LanvaRen.UEM.EventLog.Client
{
    /// <summary>
    /// The combined client: reads (with point-in-time reports), writes and syslog cache clearing
    /// through one instance.
    /// </summary>
    public interface IEventLogServiceClient : IEventLogServiceReadClient, IEventLogServiceWriteClient, ISysLogCacheClient
    {
    }
}
