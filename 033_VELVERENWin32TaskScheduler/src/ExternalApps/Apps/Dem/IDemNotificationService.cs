/*
 * Contract for asynchronously showing the Dem reboot toast.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Dem
{
    public interface IDemNotificationService
    {
        Task ShowRebootToastAsync();
    }
}
