/*
 * Declares paired awaitable calls to schedule and unschedule the DM check-in.
 */
namespace VELVEREN.Win32.Utilities.DmScheduler
{
    using System.Threading.Tasks;

    public interface IDmScheduler
    {
        Task ScheduleDmCheckInAsync();

        Task UnScheduleDmCheckInAsync();
    }
}
