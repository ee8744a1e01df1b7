/*
 * Turns a user's installed packages into Application records from two sources: a basic list from
 * the AppX manager, and an extended list from the package manager wrapper that adds display,
 * publisher, install and uninstall data. Both methods reject a blank SID before querying. Both
 * also catch and log any exception and report the outcome through Result, so callers get a
 * non-null sequence in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using EvviNo.Hub.Win32Agent.AppXBusiness.Appx;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace VELVEREN.Win32.Utilities.ApplicationDetailsProvider
{
    public class AppxPackageProvider : IAppxPackageProvider
    {
        private readonly IManageAppX appXManager;
        private readonly IPackageManagerWrapper packageManager;
        private readonly ILogger<AppxPackageProvider> logger;

        public AppxPackageProvider(IManageAppX appXManager, IPackageManagerWrapper packageManager, ILogger<AppxPackageProvider> logger)
        {
            this.appXManager = appXManager;
            this.packageManager = packageManager;
            this.logger = logger;
        }

        /// <summary>
        /// Fails without querying when the SID is null, empty or whitespace.
        /// </summary>
        public Result<IEnumerable<Application>> GetAppxPackages(string userSid)
        {
            var applications = new List<Application>();
            try
            {
                if (string.IsNullOrWhiteSpace(userSid))
                {
                    return Result.Fail(applications.AsEnumerable());
                }

                var packages = appXManager.GetPackages(userSid);
                applications.AddRange(packages.Select(package => new Application
                {
                    Name = package.Name,
                    Identifier = package.FamilyName,
                    Version = package.Version?.ToString() ?? "0.0.0.0" // set default to zero version since not all package may have version
                }));

                return Result.Ok(applications.AsEnumerable());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while reading the appx packages from package manager.");
            }
            // Reached only after a caught exception; the failed result still carries the list,
            // holding whatever was added before the error.
            return Result.Fail(applications.AsEnumerable());
        }


        public Result<IEnumerable<Application>> GetAppxPackagesExtended(string userSid)
        {
            var applications = new List<Application>();
            try
            {
                if (string.IsNullOrWhiteSpace(userSid))
                {
                    return Result.Fail(applications.AsEnumerable());
                }

                // If the injected wrapper is the headless one, this yields an empty sequence and
                // the method returns Ok with no applications.
                var packages = packageManager.FindPackagesForUserExtended(userSid);
                // For a package whose full name is N, the uninstall string is the PowerShell
                // command Remove-AppxPackage -AllUsers -Package 'N'; a null or empty full name
                // leaves it empty. Every record is tagged as Appx.
                applications.AddRange(packages.Select(package => new Application
                {
                    Name = package.Name,
                    Identifier = package.FamilyName,
                    Version = package.Version?.ToString() ?? "0.0.0.0", // set default to zero version since not all package may have version
                    DisplayName = package.DisplayName,
                    ReportedPublisher = package.Publisher,
                    PublisherId = package.PublisherId,
                    InstalledDate = package.InstallDate,
                    InstalledLocation = package.InstallLocation,
                    IsSystemApp = package.IsSystemApp,
                    ReportedType = ReportedType.Appx,
                    UnInstallString = string.IsNullOrEmpty(package.FullName) ? string.Empty : $"powershell.exe -command \"Remove-AppxPackage -AllUsers -Package '{package.FullName}'\""
                }));

                return Result.Ok(applications.AsEnumerable());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while reading the extended appx packages from package manager.");
            }
            return Result.Fail(applications.AsEnumerable());
        }

    }
}
