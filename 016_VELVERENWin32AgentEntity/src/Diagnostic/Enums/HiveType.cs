using System.ComponentModel;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Enums
{
    /// <summary>
    /// This class represent the type which is to be used for capturing specific format of Registry Hives to be captured.
    /// </summary>
    public enum HiveType
    {
        /// <summary>
        /// This field represent the HKEY_LOCAL_MACHINE Hive.
        /// </summary>
        [Description("HKLM")] HKLM = unchecked((int)0x80000002),

        /// <summary>
        /// This field represent the HKEY_CLASSES_ROOT Hive.
        /// </summary>
        [Description("HKCR")] HKCR = unchecked((int)0x80000000),

        /// <summary>
        /// This field represent the HKEY_CURRENT_USER Hive.
        /// </summary>
        [Description("HKCU")] HKCU = unchecked((int)0x80000001),

        /// <summary>
        /// This field represent the HKEY_CURRENT_CONFIG Hive.
        /// </summary>
        [Description("HKCC")] HKCC = unchecked((int)0x80000005),

        /// <summary>
        /// This field represent the HKEY_USERS Hive.
        /// </summary>
        [Description("HKU")] HKU = unchecked((int)0x80000003)
    }
}
