namespace VELVEREN.Win32.TaskScheduler
{
    /// <summary>
    /// Outcome of the last hub sync, published to the UI by name.
    /// </summary>
    public enum LastHubSyncStatus
    {
        Successful,
        Failed
    }
}
