using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.WindowsServicesManagement
{
    /// <summary>
    /// This interface provides methods to check if service management is enabled.
    /// </summary>
    public interface IWindowsServicesManagementUtility
    {
        /// <summary>
        /// Checks if Windows Services Management Enabled.
        /// </summary>
        /// <returns>Task of bool value.</returns>
        Task<bool> IsWindowsServicesManagementEnabledAsync();
    }
}
