using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.UDID
{
    /// <summary>
    /// Fetch Device ID
    /// </summary>
    public interface IAWDeviceID
    {
        /// <summary>
        /// Get UDID async
        /// </summary>
        Task<string> GetUdidAsync(bool isEnrollmentTrigger = false);
    }
}
