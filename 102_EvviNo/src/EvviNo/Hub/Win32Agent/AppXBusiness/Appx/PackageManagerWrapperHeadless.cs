using System.Collections.Generic;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity.ApplicationDetails;

using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.Appx
{
    /// <summary>
    /// Package Manager wrapper for headless math. This will use different way to deploy APPX.
    /// </summary>
    public class PackageManagerWrapperHeadless : IPackageManagerWrapper
    {
        private readonly Windows.Management.Deployment.PackageManager packageManager;
        private readonly ILogger<PackageManagerWrapperHeadless> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageManagerWrapperHeadless"/> class.
        /// </summary>
        /// <param name="logger"> Logger.</param>
        public PackageManagerWrapperHeadless(ILogger<PackageManagerWrapperHeadless> logger)
        {
            packageManager = new Windows.Management.Deployment.PackageManager();
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<bool> UpdatePackageAsync(System.Uri packageUri, IEnumerable<System.Uri> dependencyPackageUris, DeploymentOptions deploymentOptions)
        {
            // The Windows.Management.Deployment API's are actually shims over DISM. For operations which
            // actually changes the computer - by installing a package, etc , the work is actually
            // performed in a background service which is hosted in a system process.
            // This service is started on first usage of Windows.Management.Deployment class.On Windows 8, this service
            // is demand start, so it shuts down after a period of inactivity.
            var options = (Windows.Management.Deployment.DeploymentOptions)deploymentOptions;
            var result = await packageManager.UpdatePackageAsync(packageUri, dependencyPackageUris, options);

            // Use HandleOperationAsync if we see issue with this.
            if (result.ExtendedErrorCode != null)
            {
                logger.LogError("Failed to Update Package: {name}, Exception: {exception}.", packageUri.ToString(), result.ExtendedErrorCode.ToString());
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        public IEnumerable<PackageDetails> FindPackagesForUser(string userSecurityId)
        {
            var packages = packageManager.FindPackagesForUser(userSecurityId);
            return packages.GetPackageDetails();
        }

        /// <inheritdoc/>
        public IEnumerable<PackageDetails> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            var packages = packageManager.FindPackagesForUser(userSecurityId, packageFamilyName);
            return packages.GetPackageDetails();
        }

        /// <inheritdoc/>
        public async Task<bool> AddPackageAsync(System.Uri packageUri, IEnumerable<System.Uri> dependencyPackageUris, DeploymentOptions deploymentOptions)
        {
            // The Windows.Management.Deployment API's are actually shims over DISM. For operations which
            // actually changes the computer - by installing a package, etc , the work is actually
            // performed in a background service which is hosted in a system process.
            // This service is started on first usage of Windows.Management.Deployment class.On Windows 8, this service
            // is demand start, so it shuts down after a period of inactivity.
            var options = (Windows.Management.Deployment.DeploymentOptions)deploymentOptions;
            var result = await packageManager.AddPackageAsync(packageUri, dependencyPackageUris, options);

            // Use HandleOperationAsync if we see issue with this.
            if (result.ExtendedErrorCode != null)
            {
                logger.LogError("Failed to Add  Package: {name}, Exception: {exception}.", packageUri.ToString(), result.ExtendedErrorCode.ToString());
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        public async Task<bool> RemovePackageAsync(string packageFullName, RemovalOptions removalOptions)
        {
            // The Windows.Management.Deployment API's are actually shims over DISM. For operations which
            // actually changes the computer - by installing a package, etc , the work is actually
            // performed in a background service which is hosted in a system process.
            // This service is started on first usage of Windows.Management.Deployment class.On Windows 8, this service
            // is demand start, so it shuts down after a period of inactivity.
            var options = (Windows.Management.Deployment.RemovalOptions)removalOptions;
            var result = await packageManager.RemovePackageAsync(packageFullName, options);

            // Use HandleOperationAsync if we see issue with this.
            if (result.ExtendedErrorCode != null)
            {
                logger.LogError("Failed to Remove Package: {name}, Exception: {exception}.", packageFullName, result.ExtendedErrorCode.ToString());
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        public IEnumerable<PackageDetails> FindPackages(string packageFamilyName)
        {
            var packages = packageManager.FindPackages(packageFamilyName);
            return packages.GetPackageDetails();
        }

        /// <inheritdoc/>
        public async Task<bool> RegisterPackageByFullNameAsync(
            string mainPackageFullName,
            IEnumerable<string> dependencyPackageFullNames,
            DeploymentOptions deploymentOptions)
        {
            // The Windows.Management.Deployment API's are actually shims over DISM. For operations which
            // actually changes the computer - by installing a package, etc , the work is actually
            // performed in a background service which is hosted in a system process.
            // This service is started on first usage of Windows.Management.Deployment class.On Windows 8, this service
            // is demand start, so it shuts down after a period of inactivity.
            var options = (Windows.Management.Deployment.DeploymentOptions)deploymentOptions;
            var result = await packageManager.RegisterPackageByFullNameAsync(mainPackageFullName, dependencyPackageFullNames, options);

            // Use HandleOperationAsync if we see issue with this.
            if (result.ExtendedErrorCode != null)
            {
                logger.LogError("Failed to RegisterPackageByFullName Package: {name}, Exception: {exception}.", mainPackageFullName, result.ExtendedErrorCode.ToString());
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        public IEnumerable<PackageDetailsExtended> FindPackagesForUserExtended(string userSecurityId)
        {
            var packages = packageManager.FindPackagesForUser(userSecurityId);
            return packages.GetPackageDetailsExtended();
        }
    }
}
