using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.Appx
{
    /// <summary>
    /// Wrapper API to access PackageManager
    /// </summary>
    public interface IPackageManagerWrapper
    {
        /// <summary>
        /// Updates an existing <see cref="Package">Package</see> at the specified <see cref="Uri">package Uri</see>
        /// </summary>
        /// <returns>Status indicating whether the package is updated, True if update is successful, else False</returns>
        Task<bool> UpdatePackageAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions deploymentOptions);

        /// <summary>
        /// Finds the packages for the specified user.
        /// </summary>
        /// <param name="userSecurityId">Security ID of the user.</param>
        /// <returns>An enumerable collection of <see cref="PackageDetails"/></returns>
        IEnumerable<PackageDetails> FindPackagesForUser(string userSecurityId);

        /// <summary>
        /// Finds the packages for the specified user and package family name.
        /// </summary>
        /// <param name="userSecurityId">Security ID of the user.</param>
        /// <param name="packageFamilyName">Package family name to find the package.</param>
        /// <returns>An enumerable collection of <see cref="PackageDetails"/></returns>
        IEnumerable<PackageDetails> FindPackagesForUser(string userSecurityId, string packageFamilyName);

        /// <summary>
        /// Finds the packages for the specified user.
        /// </summary>
        /// <param name="userSecurityId">Security ID of the user.</param>
        /// <returns>An enumerable collection of <see cref="PackageDetailsExtended"/></returns>
        IEnumerable<PackageDetailsExtended> FindPackagesForUserExtended(string userSecurityId);

        /// <summary>
        /// Adds a package to the system.
        /// </summary>
        /// <param name="packageUri">Uri having the package path which is to be installed</param>
        /// <param name="dependencyPackageUris">An enumerable collection of dependency URIs</param>
        /// <param name="deploymentOptions">DeploymentOptions</param>
        /// <returns>Status indicating whether the package is added, True if AppX is successfully installed, else False</returns>
        Task<bool> AddPackageAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions deploymentOptions);

        /// <summary>
        /// Removes the specified <see cref="Package">package</see> for the calling AppX process.
        /// </summary>
        /// <param name="packageFullName">Full name of the package to remove.</param>
        /// <param name="removalOptions">Represents options for removing a package.</param>
        /// <returns>Status indicating whether the package is uninstalled, True if uninstalled successfully, else False</returns>
        Task<bool> RemovePackageAsync(string packageFullName, RemovalOptions removalOptions);

        /// <summary>
        /// Finds a package for all the users.
        /// </summary>
        /// <param name="packageFamilyName">Package Family Name of the package to identify the package</param>
        /// <returns>An enumerable collection of <see cref="PackageDetails"/></returns>
        IEnumerable<PackageDetails> FindPackages(string packageFamilyName);
        /// <summary>
        /// Registers the package with the specified full name
        /// </summary>
        /// <param name="mainPackageFullName">Full name of the currently installed package</param>
        /// <param name="dependencyPackageFullNames">Enumerable collection having the full name of dependency packages to
        /// import</param>
        /// <param name="deploymentOptions">Installation options to pass to the package manager to customize the behavior of
        /// registration operation</param>
        Task<bool> RegisterPackageByFullNameAsync(string mainPackageFullName,
            IEnumerable<string> dependencyPackageFullNames, DeploymentOptions deploymentOptions);
    }
}
