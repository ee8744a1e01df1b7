/*
 * Application package formats; Unknown is the zero default.
 */
namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    public enum FileType
    {
        Unknown,
        WindowsPcAppx,
        WindowsPcMsi,
        WindowsPhoneAppx,
        WindowsPhoneXap,
        WindowsUniversalAppx,
        AppleIpa,
        AndroidApk,
        WindowsPcExe,
        WindowsPcZip,
        MacOsxPkg,
        MacOsSfdPackage,
        OfficeApps,
        /// <summary>
        /// The explicit 14 skips 13, so WinRTMsixbundle is 15.
        /// </summary>
        WinRTMsix = 14,
        WinRTMsixbundle
    }
}
