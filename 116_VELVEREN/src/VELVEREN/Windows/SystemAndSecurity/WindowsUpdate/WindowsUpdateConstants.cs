/*
 * Holds registry key paths and value names for Windows Update and WSUS policy settings, shared as
 * compile-time constants. The path fields are relative subkey paths, and they do not name a hive.
 * Registry lookups ignore case, so mixed spellings such as "SoftWare" still match.
 */
namespace VELVEREN.Windows.SystemAndSecurity.WindowsUpdate
{
    public class WindowsUpdateConstants
    {
        public const string MicrosoftUpdateServiceId = "7971f918-a847-4430-9279-4a52d1efe18d";
        public const string IncludeRecommendedUpdatesKey = "IncludeRecommendedUpdates";
        public const string WindowsUpdatePathRegKey = @"SoftWare\MicroSoft\Windows\CurrentVersion\WindowsUpdate\Auto Update";
        public const string WSUSPathRegKey = @"SoftWare\Policies\Microsoft\Windows\WindowsUpdate";
        public const string WSUSAUPathRegKey = @"SoftWare\Policies\Microsoft\Windows\WindowsUpdate\AU";
        public const string WindowsUpsateStatusServerkey = "WUStatusServer";
        public const string WindowsUpdateServerkey = "WUServer";
        public const string TargetGroupEnabledkey = "TargetGroupEnabled";
        public const string TargetGroupkey = "TargetGroup";
        public const string DisableWindowsUpdateAccess = "DisableWindowsUpdateAccess";
        public const string UseWindowsUpdateServer = "UseWUServer";
        public const string ImportantUpdatesKey = "AUOptions";
        public const string MicrosoftUpdatekey = "RegisteredWithAU";
        /// <summary>
        /// Compile-time concatenation ends the Services path with the ID from
        /// MicrosoftUpdateServiceId, giving "...\Services\7971f918-a847-4430-9279-4a52d1efe18d".
        /// </summary>
        public const string WindowsUpdateServicesPathKey = @"SoftWare\MicroSoft\Windows\CurrentVersion\WindowsUpdate\Services\" + MicrosoftUpdateServiceId;
    }
}
