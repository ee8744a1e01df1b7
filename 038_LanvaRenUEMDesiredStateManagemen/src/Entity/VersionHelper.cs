/*
 * Normalizes and compares version strings, using typed comparison for some resource types. Profile
 * versions that both parse as plain integers compare numerically. App versions are padded to at
 * least two parts, parsed as System.Version with missing parts set to zero, and compared as
 * numbers. Everything else, including app versions that fail to parse, falls back to string
 * comparison. The wider Equals overload checks a device-state version against both the entitled
 * and UEM versions and logs a warning on an unparsed mismatch.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public static class VersionHelper
    {
        public static string GetVersionInStandardFormat(this string version, ResourceType resourceType)
        {
            // Only apps are changed, and only by turning null or whitespace into an empty string.
            // Other types, including null values, pass through unchanged.
            if (resourceType == ResourceType.APPS)
            {
                return GetAppVersionOrEmpty(version);
            }

            return version;
        }

        public static int Compare(string version1, string version2, bool ignoreCase = false,
            ResourceType resourceType = ResourceType.UNKNOWN)
        {
            // Example: for PROFILES, "12" against "9" returns 1, where string comparison would
            // return -1. NumberStyles.None rejects signs and spaces, so "+3" falls through to the
            // string path.
            if (resourceType == ResourceType.PROFILES &&
                TryParseProfileRevision(version1, out int profileRevision1) &&
                TryParseProfileRevision(version2, out int profileRevision2))
            {
                return profileRevision1.CompareTo(profileRevision2);
            }

            // Only for apps; if one of the versions cannot be parsed into System.Version, do not compare
            if (resourceType == ResourceType.APPS)
            {
                version1 = string.IsNullOrWhiteSpace(version1) ? "0.0.0.0" : version1;
                version2 = string.IsNullOrWhiteSpace(version2) ? "0.0.0.0" : version2;
                // System.Version needs at least two parts, so "5" becomes "5.0" before parsing.
                // The unpadded strings are kept for the string fallback.
                var version1Normalized = EnsureAtleastTwoVersionParts(version1);
                var version2Normalized = EnsureAtleastTwoVersionParts(version2);
                if (Version.TryParse(version1Normalized, out Version v1) &&
                    Version.TryParse(version2Normalized, out Version v2))
                {
                    return v1.ConvertToStandardFormat().CompareTo(v2.ConvertToStandardFormat());
                }
            }

            // Math.Sign limits the result to -1, 0 or 1. Without ignoreCase the comparison uses
            // the current culture, and with it the comparison is ordinal, so ordering can differ
            // between the two modes.
            return Math.Sign(string.Compare(version1, version2,
                ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.CurrentCulture));
        }

        public static bool Equals(string version1, string version2, bool ignoreCase = false,
            ResourceType resourceType = ResourceType.UNKNOWN)
        {
            // Follows the same rules as Compare, so for APPS "1.0" equals "1.0.0".
            return Compare(version1, version2, ignoreCase, resourceType) == 0;
        }

        public static bool Equals(string esAppVersion, string dstAppVersion, string uemAppVersion, DeviceStateEntity deviceState, string packageId, ILogger<AppsDriftCalculator> logger, ResourceType resourceType = ResourceType.UNKNOWN)
        {
            // These flags stay false for non-app types.
            bool canParseDwh = false, canParseEs = false, canParseBlob = false;
            // Resource type check is used because this util is used to compare versions of other resource types
            // Need to use this only to compare app versions as per OEM 18679
            if (resourceType == ResourceType.APPS)
            {
                esAppVersion = NormalizeVersion(esAppVersion);
                dstAppVersion = NormalizeVersion(dstAppVersion);
                uemAppVersion = NormalizeVersion(uemAppVersion);
                canParseDwh = Version.TryParse(dstAppVersion, out Version dwhVersion);
                canParseEs = Version.TryParse(esAppVersion, out Version esVersion);
                canParseBlob = Version.TryParse(uemAppVersion, out Version blobVersion);
                // Returns true if the device-state version numerically matches either the entitled
                // or the UEM version. For example, device "2.1", entitled "2.0" and UEM "2.1.0"
                // returns true.
                if ((canParseDwh && canParseEs && dwhVersion.ConvertToStandardFormat().Equals(esVersion.ConvertToStandardFormat()) )||
                    (canParseDwh && canParseBlob && dwhVersion.ConvertToStandardFormat().Equals(blobVersion.ConvertToStandardFormat())))
                {
                    return true;
                }
            }

            // The fallback compares only the entitled and device-state strings, ordinally and
            // ignoring case. For apps these are the normalized strings, so "1.0-beta" matches
            // "1.0-BETA".
            var stringComparisionResult = string.Equals(esAppVersion, dstAppVersion, StringComparison.OrdinalIgnoreCase);
            // Warns only for apps, and only when the device-state or entitled version failed to
            // parse and the strings differ. A numeric mismatch of two parsed versions returns
            // false without logging. deviceState and logger are dereferenced only inside this
            // branch.
            if ((!canParseDwh || !canParseEs) && !stringComparisionResult && resourceType == ResourceType.APPS)
            {
                logger.LogWarning($"Version mismatch for package {packageId} UserUUID {deviceState.EnrollmentUserUuid} and DeviceUUID {deviceState.Uuid}. UEM Version: {uemAppVersion}, Entitled State Version: {esAppVersion}, Device State Version: {dstAppVersion}");
            }

            return stringComparisionResult;
        }

        /// <summary>
        /// Check if the version is a numeric profile revision
        /// </summary>
        private static bool TryParseProfileRevision(string version, out int profileRevision)
        {
            // Accepts only plain digits under the invariant culture, and fails on values beyond
            // int range.
            return int.TryParse(version, System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out profileRevision);
        }

        private static string NormalizeVersion(string version)
        {
            return string.IsNullOrWhiteSpace(version) ? "0.0.0.0" : EnsureAtleastTwoVersionParts(version);
        }

        private static string GetAppVersionOrEmpty(this string version)
        {
            version = version ?? string.Empty;
            // Whitespace-only versions collapse to an empty string. Any other text is returned as
            // given.
            return string.IsNullOrWhiteSpace(version) ? string.Empty : version;
        }

        private static Version ConvertToStandardFormat(this Version version)
        {
            // Rebuilds the version with all four parts, mapping each unspecified (-1) part to 0.
            return new Version(
                version.Major == -1 ? 0 : version.Major,
                version.Minor == -1 ? 0 : version.Minor,
                version.Build == -1 ? 0 : version.Build,
                version.Revision == -1 ? 0 : version.Revision
            );
        }

        // This is to handle the strings that cannot be parsed to System.Version
        private static string EnsureAtleastTwoVersionParts(string version)
        {
            // Only text without a dot changes, so "10" becomes "10.0". Text like "abc" becomes
            // "abc.0", which still fails Version.TryParse.
            if (version != null && !version.Contains("."))
            {
                version += ".0";
            }
            return version;
        }
    }
}
