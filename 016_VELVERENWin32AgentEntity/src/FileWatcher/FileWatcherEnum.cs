namespace VELVEREN.Win32.Agent.Entity.FileWatcher
{
    /// <summary>
    /// To identifying that file watcher event where to handle.
    /// </summary>
    public enum FileWatcherEnum
    {
        GoogleEvIntegration = 1,
        Local,
        GoogleEvIntegrationLocal = 3,
    }
}
