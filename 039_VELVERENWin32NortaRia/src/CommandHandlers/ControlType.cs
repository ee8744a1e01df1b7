namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Control types of a provision job; ControlCommand is the job's PauseResume value (1 when the command carries pauseResume).
    /// </summary>
    public static class ControlType
    {
        public enum ControlCommand
        {
            Resume = 1
        }
    }
}
