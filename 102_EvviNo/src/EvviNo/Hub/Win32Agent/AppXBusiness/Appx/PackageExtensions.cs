/*
 * Converts Windows package objects into the agent's package detail records. The basic form reads
 * the identity fields directly, while the extended form goes through the TryGet helpers and adds
 * display name, install date and path, publisher and a framework flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Utilities.Extensions;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.Appx
{
    internal static class PackageExtensions
    {
        /// <summary>
        /// The projection is deferred, so it runs again each time the result is enumerated; the
        /// four-part package version is copied field by field, so 10.0.19041.1 becomes new
        /// Version(10, 0, 19041, 1).
        /// </summary>
        internal static IEnumerable<PackageDetails> GetPackageDetails(this IEnumerable<Windows.ApplicationModel.Package> packages)
        {
            return packages.Select(p => new PackageDetails
            {
                Name = p.Id.Name,
                FamilyName = p.Id.FamilyName,
                Version = new Version(p.Id.Version.Major, p.Id.Version.Minor, p.Id.Version.Build, p.Id.Version.Revision),
                FullName = p.Id.FullName
            });
        }
        

        /// <summary>
        /// Unlike GetPackageDetails, the result is materialized with ToList, so every package is
        /// read once, here, before returning.
        /// </summary>
        internal static IEnumerable<PackageDetailsExtended> GetPackageDetailsExtended(this IEnumerable<Windows.ApplicationModel.Package> packages)
        {
            // IsSystemApp takes the framework flag, so framework packages are reported as system
            // apps; for the publisher, "CN=Example, O=Org" keeps only "Example", while a publisher
            // without the CN= prefix is kept whole.
            return packages.Select(p => new PackageDetailsExtended
            {
                Name = p.Id.TryGetString(x => x.Name),
                FamilyName = p.Id.TryGetString(x => x.FamilyName),
                FullName = p.Id.TryGetString(x => x.FullName),
                Version = p.Id.TryGetVersion(x => x.Version),
                DisplayName = p.TryGetString(x => x.DisplayName),
                InstallDate = p.TryGetDateTimeOffsetString(x => x.InstalledDate),
                InstallLocation = p.TryGetString(x => x.InstalledPath),
                // If the publisher starts with "CN=", display the first portion only. Otherwise, display the whole publisher.
                Publisher = p.Id.TryGetString(x => x.Publisher).StartsWith("CN=") ? p.Id.Publisher.Split(',').FirstOrDefault()?.Substring(3).Trim() : p.Id.Publisher ?? string.Empty,
                PublisherId = p.Id.TryGetString(x => x.PublisherId),
                IsSystemApp = p.IsFramework
            }).ToList();
        }
    }
}
