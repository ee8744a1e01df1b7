/*
 * Contract for reporting the device's unenrollment to the server.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.CommandHandlers.Helpers
{
    public interface IUnenrollmentNotificationHelper
    {
        Task NotifyUnenrollmentToServerAsync();
    }
}
