/*
 * Implements the package manager interface without doing any package work. Each method logs an
 * error that names the call and its arguments, then returns a neutral result: false for the
 * asynchronous operations and an empty sequence for the queries. Nothing is thrown, so callers see
 * what looks like a failed or empty package manager and carry on. No state is kept beyond the
 * injected logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.Appx
{
    public class PackageManagerWrapperHeadless : IPackageManagerWrapper
    {
        private readonly ILogger<PackageManagerWrapperHeadless> logger;

        public PackageManagerWrapperHeadless(ILogger<PackageManagerWrapperHeadless> logger)
        {
            this.logger = logger;
        }
        /// <summary>
        /// Completes synchronously with false through Task.FromResult; no update is attempted and
        /// the URIs are only written into the log text.
        /// </summary>
        public Task<bool> UpdatePackageAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions deploymentOptions)
        {
            logger.LogError($"Not Supported Error. UpdatePackageAsync(packageUri: {packageUri}, dependencyPackageUris: {dependencyPackageUris}, deploymentOptions: {deploymentOptions})");
            return Task.FromResult(false);
        }

        /// <summary>
        /// Returns an empty sequence rather than null, so callers can enumerate the result without
        /// a null check.
        /// </summary>
        public IEnumerable<PackageDetails> FindPackagesForUser(string userSecurityId)
        {
            logger.LogError("Not Supported Error. FindPackagesForUser(userSecurityId: " + userSecurityId + ")");
            return Enumerable.Empty<PackageDetails>();
        }

        public IEnumerable<PackageDetails> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            logger.LogError("Not Supported Error. FindPackagesForUser(userSecurityId: " + userSecurityId + ", packageFamilyName: " + packageFamilyName + ")");
            return Enumerable.Empty<PackageDetails>();
        }

        /// <summary>
        /// Like the update call, reports failure immediately whatever the package and dependency
        /// URIs are.
        /// </summary>
        public Task<bool> AddPackageAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions deploymentOptions)
        {
            logger.LogError($"Not Supported Error. AddPackageAsync(packageUri: {packageUri}, dependencyPackageUris: {dependencyPackageUris}, deploymentOptions: {deploymentOptions})");
            return Task.FromResult(false);
        }

        /// <summary>
        /// Reports failure for any full name, including null, because the argument is only logged.
        /// </summary>
        public Task<bool> RemovePackageAsync(string packageFullName, RemovalOptions removalOptions)
        {
            logger.LogError($"Not Supported Error. RemovePackageAsync(packageFullName: {packageFullName}, removalOptions: {removalOptions})");
            return Task.FromResult(false);
        }

        /// <summary>
        /// Every lookup by family name yields nothing, whether or not a matching package is
        /// installed.
        /// </summary>
        public IEnumerable<PackageDetails> FindPackages(string packageFamilyName)
        {
            logger.LogError("Not Supported Error. FindPackages(packageFamilyName: " + packageFamilyName + ")");
            return Enumerable.Empty<PackageDetails>();
        }

        public Task<bool> RegisterPackageByFullNameAsync(string mainPackageFullName, IEnumerable<string> dependencyPackageFullNames, DeploymentOptions deploymentOptions)
        {
            logger.LogError($"Not Supported Error. RegisterPackageByFullNameAsync(mainPackageFullName: {mainPackageFullName}, dependencyPackageFullNames: {dependencyPackageFullNames}, deploymentOptions: {deploymentOptions})");
            return Task.FromResult(false);
        }

        public IEnumerable<PackageDetailsExtended> FindPackagesForUserExtended(string userSecurityId)
        {
            // Unlike the other methods, this one passes the SID as a structured logging argument
            // instead of building the message by concatenation.
            logger.LogError("Not Supported Error. FindPackagesForUserExtended(userSecurityId: {UserSecurityId})", userSecurityId);
            return Enumerable.Empty<PackageDetailsExtended>();
        }
    }
}
