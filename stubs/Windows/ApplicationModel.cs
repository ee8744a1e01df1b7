// Stand-in for the Windows Runtime package types (Windows.ApplicationModel): the members the parts
// read.
using System;

namespace Windows.ApplicationModel
{
    public sealed class PackageId
    {
        public string Name { get; internal set; }

        public PackageVersion Version { get; internal set; }

        public string Publisher { get; internal set; }

        public string PublisherId { get; internal set; }

        public string FamilyName => $"{Name}_{PublisherId}";

        public string FullName => $"{Name}_{Version.Major}.{Version.Minor}.{Version.Build}.{Version.Revision}_neutral__{PublisherId}";
    }

    public sealed class Package
    {
        public PackageId Id { get; internal set; }

        public string DisplayName { get; internal set; }

        public DateTimeOffset InstalledDate { get; internal set; }

        public string InstalledPath { get; internal set; }

        public bool IsFramework { get; internal set; }
    }
}
