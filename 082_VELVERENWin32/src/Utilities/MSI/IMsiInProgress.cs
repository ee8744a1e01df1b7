/*
 * Reports whether an MSI operation is already running.
 */
namespace VELVEREN.Win32.Utilities.MSI
{
    public interface IMsiInProgress
    {
        bool MsiAlreadyRunning();
    }
}
