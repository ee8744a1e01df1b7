/*
 * Passes special-folder lookups straight to the system, behind an interface that callers can swap
 * out.
 */
namespace VELVEREN.Win32.Utilities.Platforms.Windows.Environment
{
    using System;

    public class EnvironmentWrapper : IEnvironmentWrapper
    {
        public string GetFolderPath(System.Environment.SpecialFolder folder)
        {
            return System.Environment.GetFolderPath(folder);
        }
    }
}
