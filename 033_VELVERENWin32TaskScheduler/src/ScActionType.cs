/*
 * Service failure action codes: none, restart service, reboot computer, run command.
 */
namespace VELVEREN.Win32.TaskScheduler
{
    internal enum ScActionType
    {
        None = 0,
        RestartService = 1,
        RebootComputer = 2,
        RunCommand = 3
    }
}
