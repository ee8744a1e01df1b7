namespace VELVEREN.Win32.Utilities.WindowsSecurityInformation
{
    /// <summary>
    /// Layout version byte written first in the body of a security information sample.
    /// </summary>
    public enum UEMVersion : byte
    {
        VersionOne = 1
    }
}
