/*
 * Reads the current app package's identity and display data once, in the constructor, and exposes
 * each value as a read-only string property. Null strings from the package become empty strings,
 * while the version, architecture and framework flag are turned into text.
 */
using System.Diagnostics.CodeAnalysis;
using Windows.ApplicationModel;

namespace EvviNo.Hub.Sdk.Diagnostics;

[ExcludeFromCodeCoverage]
public class PackageInfo : IPackageInfo
{
    public PackageInfo()
    {
        GetPackageInformation();
    }

    public string ApplicationName { get; private set; }

    public string ApplicationVersion { get; private set; }

    public string Architecture { get; private set; }

    public string FamilyName { get; private set; }

    public string FullName { get; private set; }

    public string IsFramework { get; private set; }

    public string PackageId { get; private set; }

    public string Publisher { get; private set; }

    public string PublisherId { get; private set; }

    public string ResourceId { get; private set; }

    private void GetPackageInformation()
    {
        var package = Package.Current;
        var id = package.Id;

        PackageId = id.Name ?? "";
        ApplicationName = package.DisplayName ?? "";

        var version = id.Version;

        ApplicationVersion = $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";

        // Interpolating the architecture enum gives its member name, for example "X64".
        Architecture = $"{id.Architecture}";
        ResourceId = id.ResourceId ?? "";
        Publisher = id.Publisher ?? "";
        PublisherId = id.PublisherId ?? "";
        FullName = id.FullName ?? "";
        FamilyName = id.FamilyName ?? "";
        // Interpolating the bool gives "True" or "False".
        IsFramework = $"{package.IsFramework}";
    }
}
