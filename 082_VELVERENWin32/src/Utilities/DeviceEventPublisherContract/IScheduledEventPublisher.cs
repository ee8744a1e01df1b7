/*
 * Declares a single awaitable start call for a scheduled event publisher.
 */
namespace VELVEREN.Win32.Utilities.DeviceEventPublisherContract
{
    using System.Threading.Tasks;

    public interface IScheduledEventPublisher
    {
        Task StartAsync();
    }
}
