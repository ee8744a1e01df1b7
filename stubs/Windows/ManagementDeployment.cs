// Stand-in for the AppX deployment host (Windows.Management.Deployment.PackageManager): the package
// (.appx/.msix, a zip) is read for its AppxManifest.xml identity (a bundle for its bundle manifest's) and kept in a list of
// installed packages in a file beside the agent's data, so that later runs see it; nothing is installed on the machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Windows.ApplicationModel;
using Windows.Foundation;

namespace Windows.Management.Deployment
{
    [Flags]
    public enum DeploymentOptions : uint
    {
        None = 0x0,
        ForceApplicationShutdown = 0x1,
        DevelopmentMode = 0x2,
        InstallAllResources = 0x20,
        ForceTargetApplicationShutdown = 0x40,
        RequiredContentGroupOnly = 0x100,
        ForceUpdateFromAnyVersion = 0x40000,
        RetainFilesOnFailure = 0x200000,
        StageInPlace = 0x400000,
    }

    [Flags]
    public enum RemovalOptions : uint
    {
        None = 0x0,
        PreserveRoamableApplicationData = 0x80,
        PreserveApplicationData = 0x1000,
        DeferRemovalWhenPackagesAreInUse = 0x2000,
        RemoveForAllUsers = 0x80000,
    }

    public enum DeploymentProgressState
    {
        Queued = 0,
        Processing = 1,
    }

    public struct DeploymentProgress
    {
        public DeploymentProgressState state;
        public uint percentage;
    }

    public sealed class DeploymentResult
    {
        public Guid ActivityId { get; } = Guid.NewGuid();

        public string ErrorText { get; internal set; } = string.Empty;

        public Exception ExtendedErrorCode { get; internal set; }
    }

    public class PackageManager
    {
        private static readonly object Installed = new object();

        private static readonly string InstalledFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LanvaRen", "UnifiedAgent", "AppxPackages.txt");

        public IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> AddPackageAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions deploymentOptions)
        {
            return Deploy(() =>
            {
                foreach (var uri in (dependencyPackageUris ?? Enumerable.Empty<Uri>()).Append(packageUri))
                {
                    Install(ReadPackage(uri));
                }
            });
        }

        public IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> UpdatePackageAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions deploymentOptions)
            => AddPackageAsync(packageUri, dependencyPackageUris, deploymentOptions);

        public IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> RemovePackageAsync(string packageFullName, RemovalOptions removalOptions)
        {
            return Deploy(() =>
            {
                lock (Installed)
                {
                    var installed = Load();
                    if (installed.RemoveAll(p => p.Id.FullName == packageFullName) == 0)
                    {
                        throw new InvalidOperationException($"Package {packageFullName} is not installed.");
                    }

                    Save(installed);
                }
            });
        }

        public IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> RegisterPackageByFullNameAsync(string mainPackageFullName, IEnumerable<string> dependencyPackageFullNames, DeploymentOptions deploymentOptions)
        {
            return Deploy(() =>
            {
                var missing = (dependencyPackageFullNames ?? Enumerable.Empty<string>()).Append(mainPackageFullName)
                    .FirstOrDefault(name => FindPackages().All(p => p.Id.FullName != name));
                if (missing != null)
                {
                    throw new InvalidOperationException($"Package {missing} is not staged.");
                }
            });
        }

        public IEnumerable<Package> FindPackages()
        {
            lock (Installed)
            {
                return Load();
            }
        }

        public IEnumerable<Package> FindPackages(string packageFamilyName) => FindPackages().Where(p => p.Id.FamilyName == packageFamilyName);

        /// <summary>
        /// Packages are not kept per user here: every user sees every package.
        /// </summary>
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId) => FindPackages();

        public IEnumerable<Package> FindPackagesForUser(string userSecurityId, string packageFamilyName) => FindPackages(packageFamilyName);

        private static IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> Deploy(Action deployment)
        {
            try
            {
                deployment();
                return new CompletedOperation<DeploymentResult, DeploymentProgress>(new DeploymentResult());
            }
            catch (Exception ex)
            {
                return new CompletedOperation<DeploymentResult, DeploymentProgress>(new DeploymentResult { ErrorText = ex.Message, ExtendedErrorCode = ex }, ex);
            }
        }

        private static void Install(Package package)
        {
            lock (Installed)
            {
                var installed = Load();
                installed.RemoveAll(p => p.Id.FamilyName == package.Id.FamilyName);
                installed.Add(package);
                Save(installed);
            }
        }

        private static List<Package> Load() => !File.Exists(InstalledFile) ? new List<Package>() : File.ReadAllLines(InstalledFile).Select(line => line.Split('\t')).Select(f => new Package
        {
            Id = NewId(f[0], global::System.Version.Parse(f[1]), f[2]),
            DisplayName = f[3],
            IsFramework = bool.Parse(f[4]),
            InstalledDate = DateTimeOffset.Parse(f[5]),
            InstalledPath = f[6],
        }).ToList();

        private static void Save(List<Package> installed)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(InstalledFile));
            File.WriteAllLines(InstalledFile, installed.Select(p => string.Join("\t", p.Id.Name, $"{p.Id.Version.Major}.{p.Id.Version.Minor}.{p.Id.Version.Build}.{p.Id.Version.Revision}", p.Id.Publisher, p.DisplayName, p.IsFramework, p.InstalledDate.ToString("o"), p.InstalledPath)));
        }

        private static PackageId NewId(string name, global::System.Version version, string publisher) => new PackageId
        {
            Name = name,
            Publisher = publisher,
            PublisherId = PublisherId(publisher),
            Version = new PackageVersion { Major = (ushort)version.Major, Minor = (ushort)version.Minor, Build = (ushort)Math.Max(version.Build, 0), Revision = (ushort)Math.Max(version.Revision, 0) },
        };

        private static Package ReadPackage(Uri packageUri)
        {
            using (var archive = ZipFile.OpenRead(packageUri.LocalPath))
            {
                var manifestEntry = archive.GetEntry("AppxManifest.xml") ?? archive.GetEntry("AppxMetadata/AppxBundleManifest.xml") ?? throw new InvalidDataException("The package has no AppxManifest.xml.");
                XDocument manifest;
                using (var stream = manifestEntry.Open())
                {
                    manifest = XDocument.Load(stream);
                }

                var identity = manifest.Descendants().First(e => e.Name.LocalName == "Identity");
                var version = global::System.Version.Parse((string)identity.Attribute("Version"));
                var properties = manifest.Descendants().FirstOrDefault(e => e.Name.LocalName == "Properties");
                return new Package
                {
                    Id = NewId((string)identity.Attribute("Name"), version, (string)identity.Attribute("Publisher")),
                    DisplayName = properties?.Elements().FirstOrDefault(e => e.Name.LocalName == "DisplayName")?.Value,
                    IsFramework = string.Equals(properties?.Elements().FirstOrDefault(e => e.Name.LocalName == "Framework")?.Value, "true", StringComparison.OrdinalIgnoreCase),
                    InstalledDate = DateTimeOffset.Now,
                    InstalledPath = Path.GetDirectoryName(packageUri.LocalPath),
                };
            }
        }

        /// <summary>
        /// The publisher id as Windows computes it: the first 8 bytes of the SHA-256 of the
        /// publisher (UTF-16), in Crockford's base 32, 13 characters.
        /// </summary>
        private static string PublisherId(string publisher)
        {
            const string Alphabet = "0123456789abcdefghjkmnpqrstvwxyz";
            byte[] hash;
            using (var sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.Unicode.GetBytes(publisher ?? string.Empty));
            }

            var bits = string.Concat(hash.Take(8).Select(b => Convert.ToString(b, 2).PadLeft(8, '0'))) + "0";
            var id = new StringBuilder();
            for (var i = 0; i < 65; i += 5)
            {
                id.Append(Alphabet[Convert.ToInt32(bits.Substring(i, 5), 2)]);
            }

            return id.ToString();
        }
    }
}
