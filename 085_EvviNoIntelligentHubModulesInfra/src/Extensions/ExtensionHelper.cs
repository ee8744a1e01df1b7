/*
 * Status predicates plus the identifier hash used when recording installation status. Completed
 * defers to IsEntitlementCompleted, while Failed and IsActive each test a fixed set of
 * ApplicationInstallStatus values; none of the methods keeps state.
 */
using System.Security.Cryptography;
using System.Text;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class ExtensionHelper
    {
        public static bool Completed(this ApplicationInstallStatus status)
        {
            return status.IsEntitlementCompleted();
        }

        /// <summary>
        /// AbortPending counts as a failure alongside the five failure statuses; Installed and
        /// every unlisted status return false.
        /// </summary>
        public static bool Failed(this ApplicationInstallStatus status)
        {
            return status == ApplicationInstallStatus.DeployFailed ||
                   status == ApplicationInstallStatus.FailedToInstall ||
                   status == ApplicationInstallStatus.DownloadFailed ||
                   status == ApplicationInstallStatus.StagingFailed ||
                   status == ApplicationInstallStatus.FailedToUnInstall ||
                   status == ApplicationInstallStatus.AbortPending;
        }

        /// <summary>
        /// True for the ten in-progress statuses listed, including Deferred and PendingReBoot;
        /// failed, finished and unlisted statuses return false.
        /// </summary>
        public static bool IsActive(this ApplicationInstallStatus status)
        {
            switch (status)
            {
                case ApplicationInstallStatus.Queued:
                case ApplicationInstallStatus.Downloading:
                case ApplicationInstallStatus.Downloaded:
                case ApplicationInstallStatus.Installing:
                case ApplicationInstallStatus.InstallingDependent:
                case ApplicationInstallStatus.Retrying:
                case ApplicationInstallStatus.UninstallPending:
                case ApplicationInstallStatus.PendingReBoot:
                case ApplicationInstallStatus.Deferred:
                case ApplicationInstallStatus.Uninstalling:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Both IDs are SHA-1 of version+appId as uppercase hex without dashes. The first item
        /// hashes the lowercased input and the second hashes the uppercased input. Casing uses
        /// the invariant culture.
        /// </summary>
        public static (string, string) ConvertVersionHash(this string version, string appId)
        {
            // A new SHA1 instance is created on each call and reused for both hashes.
            var hashAlgorithm = SHA1.Create();
            // No separator is used, so version 1.2 with ID 3 and version 1. with ID 23 hash alike.
            var inputToHash = version + appId;
            // BitConverter.ToString yields uppercase hex pairs joined by dashes, such as 0A-1B,
            // which Replace turns into 0A1B.
            var ediId = BitConverter.ToString(hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(inputToHash.ToUpperInvariant())))?.Replace("-", "");
            var ediIdPFQ = BitConverter.ToString(hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(inputToHash.ToLowerInvariant())))?.Replace("-", "");
            return (ediIdPFQ ?? string.Empty, ediId ?? string.Empty);
        }
    }
}
