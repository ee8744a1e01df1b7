/*
 * Groups image asset paths into nested static classes by screen area: navigation icons, catalog
 * icons, device action icons with dark-theme variants, and device platform icons. Most entries are
 * ms-appx URIs, which resolve against the app package root. The active navigation icons are
 * instead relative paths with backslash separators. Callers pick the class for their area and read
 * the constant they need; no state is shared.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    public static class AssetKeys
    {
        /// <summary>
        /// Each inactive icon is an ms-appx URI, but its _Active counterpart is a relative path
        /// with no scheme. The two forms of one icon therefore differ in more than the file name,
        /// and code that switches between them cannot just append a suffix.
        /// </summary>
        public static class Navigation
        {
            public const string Home = "ms-appx:///Assets/Navigation/home.svg";
            public const string AppCatalog = "ms-appx:///Assets/Navigation/apps.svg";
            public const string People = "ms-appx:///Assets/Navigation/people.svg";
            public const string Favorites = "ms-appx:///Assets/Navigation/favorites.svg";
            public const string Notifications = "ms-appx:///Assets/Navigation/notifications.svg";
            /// <summary>
            /// The file name keeps its exact mixed case, for_You, which differs from the other
            /// lower-case names.
            /// </summary>
            public const string ForYou = "ms-appx:///Assets/Navigation/for_You.svg";
            public const string Support = "ms-appx:///Assets/Navigation/support.svg";

            /// <summary>
            /// Backslashes are escaped in the C# literal, so the runtime value is
            /// Assets\Navigation\home_Active.svg, with no scheme and no leading separator.
            /// </summary>
            public const string Home_Active = "Assets\\Navigation\\home_Active.svg";
            public const string AppCatalog_Active = "Assets\\Navigation\\apps_Active.svg";
            public const string People_Active = "Assets\\Navigation\\people_Active.svg";
            public const string Favorites_Active = "Assets\\Navigation\\favorites_Active.svg";
            public const string Notifications_Active = "Assets\\Navigation\\notifications_Active.svg";
            /// <summary>
            /// The active name adds _Active to the inactive file name for_You, giving
            /// for_You_Active.svg.
            /// </summary>
            public const string ForYou_Active = "Assets\\Navigation\\for_You_Active.svg";
            public const string Support_Active = "Assets\\Navigation\\support_Active.svg";
        }

        /// <summary>
        /// Catalog icons: a placeholder for entries without an icon, plus watermark and type icons.
        /// Each is an ms-appx URI under Assets/Icons.
        /// </summary>
        public static class Catalog
        {
            /// <summary>
            /// A generic image for catalog entries that have no icon of their own.
            /// </summary>
            public const string AppIconPlaceHolder = "ms-appx:///Assets/Icons/icon-app-placeholder.svg";
            public const string HorizonIcon = "ms-appx:///Assets/Icons/icon-horizon-watermark.svg";
            public const string CitrixIcon = "ms-appx:///Assets/Icons/icon-citrix-watermark.svg";
            public const string WindowsIcon = "ms-appx:///Assets/Icons/icon-windows.svg";
            public const string ThinappIcon = "ms-appx:///Assets/Icons/icon-thinapp-watermark.svg";
            public const string ThinappPackageIcon = "ms-appx:///Assets/Icons/icon-thinapp-package.svg";
            public const string WebsiteIcon = "ms-appx:///Assets/Icons/icon-website.svg";
            public const string AppVolumesIcon = "ms-appx:///Assets/Icons/icon-app-volumes.svg";
        }

        /// <summary>
        /// Each of the seven action icons has a matching Dark entry whose file name adds a -dark
        /// suffix, so the two sets line up one to one by member name plus Dark.
        /// </summary>
        public static class DeviceActionIcons
        {
            public const string ClearPasscode = "ms-appx:///Assets/Icons/icon-clear-passcode.svg";
            public const string ChangePasscode = "ms-appx:///Assets/Icons/icon-change-passcode.svg";
            public const string EnterpriseWipe = "ms-appx:///Assets/Icons/icon-enterprise-wipe.svg";
            public const string DeleteDevice = "ms-appx:///Assets/Icons/icon-delete-device.svg";
            public const string LockDevice = "ms-appx:///Assets/Icons/icon-lock-device.svg";
            public const string MakeNoise = "ms-appx:///Assets/Icons/icon-make-noise.svg";
            public const string QuickAction = "ms-appx:///Assets/Icons/icon-quick-action.svg";

            /// <summary>
            /// The dark variants start here, in the same order as the light icons above.
            /// </summary>
            public const string ClearPasscodeDark = "ms-appx:///Assets/Icons/icon-clear-passcode-dark.svg";
            public const string ChangePasscodeDark = "ms-appx:///Assets/Icons/icon-change-passcode-dark.svg";
            public const string EnterpriseWipeDark = "ms-appx:///Assets/Icons/icon-enterprise-wipe-dark.svg";
            public const string DeleteDeviceDark = "ms-appx:///Assets/Icons/icon-delete-device-dark.svg";
            public const string LockDeviceDark = "ms-appx:///Assets/Icons/icon-lock-device-dark.svg";
            public const string MakeNoiseDark = "ms-appx:///Assets/Icons/icon-make-noise-dark.svg";
            public const string QuickActionDark = "ms-appx:///Assets/Icons/icon-quick-action-dark.svg";
        }

        /// <summary>
        /// Icons keyed by device platform, each an ms-appx URI under Assets/Icons.
        /// </summary>
        public static class DevicePlatformIcons
        {
            public const string Apple = "ms-appx:///Assets/Icons/icon-apple-device.svg";
            public const string Windows = "ms-appx:///Assets/Icons/icon-windows-device.svg";
            public const string Android = "ms-appx:///Assets/Icons/icon-android-device.svg";
            /// <summary>
            /// The generic device icon, for a platform with no specific icon here.
            /// </summary>
            public const string Default = "ms-appx:///Assets/Icons/icon-device.svg";
        }
    }
}
