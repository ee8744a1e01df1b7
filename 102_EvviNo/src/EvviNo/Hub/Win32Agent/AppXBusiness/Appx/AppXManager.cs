/*
 * Queries, installs, upgrades, registers and removes AppX packages by delegating to an
 * IPackageManagerWrapper and turning each operation into a bool. Install and upgrade first send
 * the main package and its dependency URIs in one call. If that fails, they fall back: each
 * dependency is installed on its own, then the main package is retried with no dependencies.
 * Installed-version lookups filter the current package list by family-name prefix. Removal acts on
 * every matching package and succeeds only if each removal does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity.ApplicationDetails;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Common;

using MSGACLog = Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.Appx
{
    /// <summary>
    /// The class handling Appx managements.
    /// </summary>
    public class AppXManager : IManageAppX
    {
        /// <summary>
        /// Every package operation goes through this wrapper. Which implementation it is gets
        /// decided at registration by the "HeadlessUi" feature key.
        /// </summary>
        private readonly IPackageManagerWrapper packageManager;
        private readonly IProcessCancellationProvider processCancellationProvider;
        private readonly ILogger<AppXManager> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppXManager"/> class.
        /// </summary>
        /// <param name="packageManager">The packageManager<see cref="IPackageManagerWrapper"/>.</param>
        /// <param name="processCancellationProvider">The processCancellationProvider<see cref="IProcessCancellationProvider"/>.</param>
        /// <param name="logger">The logger<see cref="ILogger{AppXManager}"/>.</param>
        public AppXManager(IPackageManagerWrapper packageManager, IProcessCancellationProvider processCancellationProvider, ILogger<AppXManager> logger)
        {
            this.packageManager = packageManager;
            this.processCancellationProvider = processCancellationProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public bool IsAppXInstalled(string packageFamilyName, out Version version, string userSid = "")
        {
            // Set up front so the out parameter is already null on the not-found path.
            version = null;

            // The default userSid is an empty string, which is passed through to the per-user
            // package query unchanged.
            var packages = packageManager.FindPackagesForUser(userSid).ToList();
            // This is a case-insensitive prefix match, not equality, so any family whose name
            // begins with the given text is kept as well.
            packages = packages.Where(p => p.FamilyName.StartsWith(packageFamilyName, StringComparison.InvariantCultureIgnoreCase)).ToList();

            // The match count picks the result: none means not installed, one gives that package's
            // version, and several give the highest.
            switch (packages.Count)
            {
                case 0:
                    return false;
                case 1:
                    {
                        version = packages[0].Version;
                        return true;
                    }

                default:
                    {
                        version = packages.Max(x => x.Version);
                        return true;
                    }
            }
        }

        /// <inheritdoc/>
        public async Task<bool> InstallAppxAsync(
            Uri packageUri,
            IEnumerable<Uri> deps = null)
        {
            logger.LogInformation("Starting Install of AppX : {packageUri}", packageUri);

            // Package.DependencyGraphUri is null, so we are going to install the dependency manually.
            var deployOptions = DeploymentOptions.ForceApplicationShutdown | DeploymentOptions.InstallAllResources;
            // The first attempt hands the dependencies to the platform together with the main
            // package.
            var isSuccess = await packageManager.AddPackageAsync(
                packageUri,
                deps,
                deployOptions).ConfigureAwait(false);  // added False, as this can be invoked from ui thread.

            logger.LogInformation("Install of AppX status : {isSuccess}", isSuccess);

            // Runs only when the combined call fails. Dependencies are added one by one before the
            // main package is retried alone.
            if (!isSuccess)
            {
                // Install Package and its dependencies, if availale from its dependency graph.
                isSuccess = await InstallDependenciesAndPackagesAsync(packageUri, deps, deployOptions).ConfigureAwait(false);
            }

            return isSuccess;
        }

        /// <inheritdoc/>
        public async Task<bool> UpgradeAppxAsync(
            Uri packageUri,
            IEnumerable<Uri> deps = null)
        {
            logger.LogInformation("Starting Upgrade of AppX : {packageUri}", packageUri);

            var deployOptions = DeploymentOptions.ForceApplicationShutdown | DeploymentOptions.InstallAllResources;
            // Uses the same one-call-then-fallback pattern as install, but with the update
            // operation.
            var isSuccess = await packageManager.UpdatePackageAsync(
                packageUri,
                deps,
                deployOptions).ConfigureAwait(false);  // added False, as this can be invoked from ui thread.

            if (!isSuccess)
            {
                // The fallback installs the dependencies with the add operation and then updates
                // the main package alone.
                isSuccess = await UpgradeDependenciesAndPackagesAsync(packageUri, deps, deployOptions).ConfigureAwait(false);
            }

            return isSuccess;
        }

        /// <inheritdoc/>
        public Task<bool> RegisterAppxForUserAsync(string package, List<string> deps)
        {
            logger.LogInformation("Starting Registration of AppX : {package}", package);

            // Registration passes only ForceApplicationShutdown, without InstallAllResources, and
            // returns the wrapper's task directly without awaiting it.
            return packageManager.RegisterPackageByFullNameAsync(package, deps, DeploymentOptions.ForceApplicationShutdown);
        }

        /// <summary>
        /// The RemoveAppxAsync.
        /// </summary>
        /// <param name="packageFamilyName">Package Family Name for which to be removed.</param>
        /// <param name="allUsers">If this is true, remove it for all users.</param>
        /// <returns>The Task.</returns>
        public async Task<bool> RemoveAppxAsync(string packageFamilyName, bool allUsers)
        {
            logger.LogInformation("Starting Removal of AppX: {packageFamilyName}, {allUsers}", packageFamilyName, allUsers);

            // With allUsers the lookup is by family name across users; otherwise it is limited to
            // the current user, chosen by the empty SID.
            var packages = allUsers ?
                            packageManager.FindPackages(packageFamilyName) :
                            packageManager.FindPackagesForUser(string.Empty, packageFamilyName);

            // 0x00080000 -> 524288
            RemovalOptions removalOptions = allUsers ? RemovalOptions.RemoveForAllUsers : RemovalOptions.None;

            // Finding nothing counts as success, so removing an absent package reports true.
            if (!packages.Any())
            {
                logger.LogInformation("AppX : No package having {packageFamilyName} found.", packageFamilyName);
                return true;
            }

            var status = true;

            foreach (var packageDetails in packages)
            {
                // The await is on the right of &=, so every package is still attempted after a
                // failure, but one false makes the overall result false.
                status &= await packageManager.RemovePackageAsync(packageDetails.FullName, removalOptions).ConfigureAwait(false);
            }

            return status;
        }

        /// <inheritdoc/>
        public IEnumerable<PackageDetails> GetPackages(string userSid)
        {
            return packageManager.FindPackagesForUser(userSid);
        }

        /// <summary>
        /// Dependencies go first so the retried main package can find them. It is then added with
        /// null dependencies so they are not supplied a second time.
        /// </summary>
        private async Task<bool> InstallDependenciesAndPackagesAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions deploymentOptions)
        {
            await InstallDependenciesAsync(dependencyPackageUris).ConfigureAwait(false);
            return await packageManager.AddPackageAsync(packageUri, null, deploymentOptions).ConfigureAwait(false);
        }

        private async Task<bool> UpgradeDependenciesAndPackagesAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions deploymentOptions)
        {
            await InstallDependenciesAsync(dependencyPackageUris).ConfigureAwait(false);
            return await packageManager.UpdatePackageAsync(packageUri, null, deploymentOptions).ConfigureAwait(false);
        }

        /// <summary>
        /// Nothing is returned from here. Dependency failures are only logged, and the later
        /// main-package call alone decides success.
        /// </summary>
        private async Task InstallDependenciesAsync(IEnumerable<Uri> dependencyPackageUris)
        {
            // A null list means there is nothing to install before the main package.
            if (dependencyPackageUris != null)
            {
                foreach (var dependencyPackageUri in dependencyPackageUris)
                {
                    // Only the file name without its extension is logged here, while the success
                    // and failure lines log the full URI.
                    logger.LogInformation("Installing dependency: {dependencyPackageUriLocalPath}", System.IO.Path.GetFileNameWithoutExtension(dependencyPackageUri.LocalPath));

                    // Dependencies use ForceUpdateFromAnyVersion instead of the options passed in
                    // for the main package.
                    var result = await packageManager.AddPackageAsync(dependencyPackageUri, null, DeploymentOptions.ForceUpdateFromAnyVersion).ConfigureAwait(false);
                    if (!result)
                    {
                        logger.LogError("Failed to install dependency: {dependencyPackageUri}", dependencyPackageUri);
                    }
                    else
                    {
                        logger.LogInformation("Successfully installed dependency: {dependencyPackageUri}", dependencyPackageUri);
                    }
                }
            }
        }
    }
}
