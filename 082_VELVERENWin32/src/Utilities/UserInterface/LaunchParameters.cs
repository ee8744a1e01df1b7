namespace VELVEREN.Win32.Utilities.UserInterface
{
    /// <summary>
    /// How the Hub's window is opened: full screen, or without being brought to the user.
    /// </summary>
    public class LaunchParameters
    {
        public bool FullScreen { get; set; }

        public bool Silently { get; set; }
    }
}
