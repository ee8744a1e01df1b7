/*
 * Contract for an observer whose Subscribe starts watching device state.
 */
namespace VELVEREN.Win32.TaskScheduler.Workflow.Triggers
{
    public interface IDeviceStateObserver
    {
        void Subscribe();
    }
}
