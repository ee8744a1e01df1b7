namespace VELVEREN.Win32.BaselineGPO.Handlers.Interface
{
    /// <summary>
    /// Defines the interface for baseline management operations.
    /// </summary>
    public interface IBaselineHandler
    {
        /// <summary>
        /// Uninstalls baseline policies from the system asynchronously.
        /// </summary>
        Task UninstallBaselineAsync();
    }
}
