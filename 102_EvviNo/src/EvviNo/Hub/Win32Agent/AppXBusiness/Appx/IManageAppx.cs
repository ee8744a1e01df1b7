using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.Appx
{
    /// <summary>
    /// APIs to manage APPX apps
    /// </summary>
    public interface IManageAppX
    {
        /// <summary>
        /// Verifies if the specified APPX app is installed and gets the installed version in case of package is installed.
        /// </summary>
        /// <param name="packageFamilyName">The package family name of the APPX app</param>
        /// <returns>Status indicating whether the package is installed, True if installed, else False</returns>
        bool IsAppXInstalled(string packageFamilyName, out Version version, string userSid = "");

        /// <summary>
        /// Installs the specified APPX app package asynchronously.
        /// </summary>
        /// <param name="packageUri"><see cref="Uri"/> of the APPX package to be installed</param>
        /// <param name="deps">List of dependency <see cref="Uri"/>s</param>
        /// <returns>Status indicating whether the package is installed, True if installed, else False</returns>
        Task<bool> InstallAppxAsync(Uri packageUri, IEnumerable<Uri> deps = default);

        /// <summary>
        /// Upgrades an APPX app with a specfied package <see cref="Uri"/>
        /// </summary>
        /// <param name="packageUri">Package <see cref="Uri"/> of the package to be installed</param>
        /// <param name="deps">List of dependency <see cref="Uri"/>s</param>
        /// <returns>Status indicating whether the package is upgraded, True if upgraded, else False</returns>
        Task<bool> UpgradeAppxAsync(Uri packageUri, IEnumerable<Uri> deps = default);

        /// <summary>
        /// This method registers an already installed app package
        /// </summary>
        /// <returns>Returns the status indicating whether the register is successful or not</returns>
        Task<bool> RegisterAppxForUserAsync(string package, List<string> deps);

        /// <summary>
        /// This method removes an installed APPX app using the specified package family name.
        /// </summary>
        /// <param name="packageFamilyName">Package family name of the app to be removed</param>
        /// <param name="allUsers">Specifies if the package should be removed for all the users on the system</param>
        /// <returns>Status indicating whether the package is uninstalled, True if uninstalled, else False</returns>
        Task<bool> RemoveAppxAsync(string packageFamilyName, bool allUsers);

        /// <summary>
        /// Gets the <see cref="PackageDetails">PackageDetails</see> for all the installed packages.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{PackageDetails}"/> containg all the installed packages</returns>
        IEnumerable<PackageDetails> GetPackages(string userSid);
    }
}
