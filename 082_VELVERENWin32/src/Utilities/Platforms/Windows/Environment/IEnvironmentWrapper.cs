namespace VELVEREN.Win32.Utilities.Platforms.Windows.Environment
{
    /// <summary>
    /// Wrapper for environment
    /// </summary>
    public interface IEnvironmentWrapper
    {
        /// <summary>
        /// this will return the folder path
        /// </summary>
        string GetFolderPath(System.Environment.SpecialFolder folder);
    }
}
