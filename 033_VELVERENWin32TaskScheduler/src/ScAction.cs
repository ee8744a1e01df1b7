/*
 * One failure action as two ints: an action type and a delay.
 */
namespace VELVEREN.Win32.TaskScheduler
{
    internal struct ScAction
    {
        public int Type;
        public int Delay;
    }
}
