using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using EnsureThat;
using Newtonsoft.Json;

namespace LanvaRen.UEM.Primitives
{
    [DebuggerDisplay("Version : {standardVersion} Pre-Release : {releaseMoniker} Build-Metadata : {buildMetadata}")]
    public sealed class UemVersion : ComparableType
    {
        private readonly string buildMetadata;
        private readonly string releaseMoniker;
        private readonly System.Version standardVersion;

        [JsonConstructor]
        public UemVersion(string versionString)
        {
            Ensure.That(versionString, nameof(versionString)).IsNotNull();
            TryParse(versionString, out var version, out var moniker, out var metadata);
            standardVersion = version;
            releaseMoniker = moniker;
            buildMetadata = metadata;
        }

        public UemVersion(System.Version version, string releaseMoniker, string buildMetadata)
        {
            Ensure.That(version, nameof(version)).IsNotNull();
            Ensure.That(releaseMoniker, nameof(releaseMoniker)).IsNotNull();
            Ensure.That(buildMetadata, nameof(buildMetadata)).IsNotNull();

            standardVersion = version;
            this.buildMetadata = buildMetadata;
            this.releaseMoniker = releaseMoniker;
        }

        [ExcludeFromCodeCoverage]
        public static UemVersion Null { get; } = new UemVersion(string.Empty);

        public static implicit operator UemVersion(string versionString)
        {
            return new UemVersion(versionString);
        }

        public static UemVersion Parse(string versionString)
        {
            return new UemVersion(versionString);
        }

        public static bool TryParse(string versionString, out UemVersion version)
        {
            Ensure.That(versionString, nameof(versionString)).IsNotNull();

            var status = TryParse(versionString, out var standard, out var moniker, out var metadata);
            version = new UemVersion(standard, moniker, metadata);
            return status;
        }

        protected override int ComparesTo(object obj)
        {
            if (!(obj is UemVersion other))
                return 1;

            if (ReferenceEquals(this, other))
                return 0;

            // Parsed values always carry four components, and System.Version orders a missing
            // component below 0. A three-part System.Version given to the other constructor
            // therefore sorts below its parsed equivalent.
            var result = standardVersion.CompareTo(other.standardVersion);
            if (result != 0)
                return result;

            // false sorts before true, so an empty moniker ranks higher: 1.2.3 is greater than
            // 1.2.3.beta. Two monikers then compare ordinally, so "RC" sorts before "beta" because
            // upper-case letters come first.
            result = (releaseMoniker.Length == 0).CompareTo(other.releaseMoniker.Length == 0);
            if (result == 0)
                result = string.CompareOrdinal(releaseMoniker, other.releaseMoniker);
            if (result != 0)
                return result;

            // Metadata breaks any remaining tie, again ordinally.
            return string.CompareOrdinal(buildMetadata, other.buildMetadata);
        }

        protected override bool EqualsTo(object obj)
        {
            if (!(obj is UemVersion other))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return standardVersion.Equals(other.standardVersion) && releaseMoniker == other.releaseMoniker &&
                   buildMetadata == other.buildMetadata;
        }

        protected override int ToHashCode()
        {
            return System.HashCode.Combine(standardVersion, releaseMoniker, buildMetadata);
        }

        private static bool TryParse(string versionString, out System.Version version, out string releaseString,
            out string metadata)
        {
            // These defaults are kept when the input is empty, has fewer than 3 or more than 6
            // components, or has a first, second or third component that is not an integer.
            version = new System.Version("0.0.0.0");
            releaseString = string.Empty;
            metadata = string.Empty;

            if (string.IsNullOrEmpty(versionString))
                return false;

            var components = versionString.Split('.');

            var length = components.Length;

            if (length < 3 || length > 6)
                return false;

            // Note : Tokens may not necessary fit in integer range, but we will consider this as a limitation
            if (!int.TryParse(components[0], out int major) ||
                !int.TryParse(components[1], out int minor) ||
                !int.TryParse(components[2], out int patch))
                return false;

            if (components.Length == 3)
            {
                version = new System.Version(major, minor, patch, 0);
                return true;
            }

            // A numeric fourth component is the build. Otherwise that component becomes the
            // moniker and the build is 0.
            if (int.TryParse(components[3], out var build))
                version = new System.Version(major, minor, patch, build);
            else
            {
                version = new System.Version(major, minor, patch, 0);
                releaseString = components[3];
            }

            if (components.Length == 4)
                return true;

            // The fifth component is the moniker if none was taken yet, and metadata otherwise:
            // "1.2.3.4.rc" gives moniker rc, and "1.2.3.beta.m" gives metadata m.
            if (string.IsNullOrEmpty(releaseString))
                releaseString = components[4];
            else
                metadata = components[4];

            if (components.Length == 5)
                return true;

            if (components.Length == 6)
            {
                metadata = components[5];
                return true;
            }

            return false;
        }
    }
}
