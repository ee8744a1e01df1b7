/*
 * Exposes provisioning messages and command strings as properties that each look up the resource
 * entry matching the property's own name through GlobalizationResource. The lookup runs on every
 * read, so a later change to the current UI culture shows up in the next value returned.
 */
using System.Globalization;
using VELVEREN.Win32.ProjectResources;

namespace VELVEREN.Win32.AppManagerBusiness.Properties
{
    /// <summary>
    /// The provisioning messages, each read from the project's resources under its own name.
    /// </summary>
    internal static class Resources
    {
        internal static string EncryptedDriveNotFound => Get(nameof(EncryptedDriveNotFound));

        internal static string EncryptedDriveNotInstalled => Get(nameof(EncryptedDriveNotInstalled));

        internal static string RenameFolderCommand => Get(nameof(RenameFolderCommand));

        internal static string SourceDriveNotExists => Get(nameof(SourceDriveNotExists));

        internal static string SourceFileNotPresent => Get(nameof(SourceFileNotPresent));

        internal static string TargetDriveNotExist => Get(nameof(TargetDriveNotExist));

        internal static string TerminateCommand => Get(nameof(TerminateCommand));

        internal static string UninstallCommand => Get(nameof(UninstallCommand));

        internal static string WarmBootCommand => Get(nameof(WarmBootCommand));

        /// <summary>
        /// Passes CultureInfo.CurrentUICulture at call time, so the text follows the UI culture of
        /// the reading thread; because each property supplies its own name via nameof, renaming a
        /// property also changes the resource key it reads.
        /// </summary>
        private static string Get(string name) => GlobalizationResource.GetString(name, CultureInfo.CurrentUICulture);
    }
}
