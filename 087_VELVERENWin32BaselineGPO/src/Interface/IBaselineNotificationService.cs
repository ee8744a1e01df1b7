/*
 * Declares one asynchronous call that shows a baseline toast, using the resource key
 * "BaselineNotification" when no key is given.
 */
namespace VELVEREN.Win32.BaselineGPO.Interface
{
    public interface IBaselineNotificationService
    {
        Task ShowBaselineToastAsync(string notificationResourceKey = "BaselineNotification");
    }
}
