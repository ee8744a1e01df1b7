/*
 * Supplies IAwProcess wrapper instances for callers to start or assign processes.
 */
namespace VELVEREN.Win32.Utilities.ProcessStartHelper
{
    public interface IAwProcessFactory
    {
        IAwProcess GetNewAwProcessInstance();

    }
}
