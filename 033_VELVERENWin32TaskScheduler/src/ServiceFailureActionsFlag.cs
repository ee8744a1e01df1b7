/*
 * Holds a single flag for applying failure actions on non-crash failures.
 */
namespace VELVEREN.Win32.TaskScheduler
{
    internal struct ServiceFailureActionsFlag
    {
        public bool fFailureActionsOnNonCrashFailures;
    }
}
