/*
 * Reads application dependency lists from per-user subkeys under the agent's machine-wide registry
 * key and writes them to the dependency provider in one batch. SyncAppDependenciesAsync walks
 * three levels: the agent key, its child keys whose names start with "S-", and each of their child
 * keys, whose name becomes the application id. The ReferencedDependencies string of each
 * application key is cut into brace-terminated ids, giving one model per id.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Model;
using Core.Provider;
using Microsoft.Win32;

namespace EvviNo.WUA.DorriVel.DSM
{
    /// <summary>
    /// A class for migrating dependency from registry to litedb
    /// </summary>
    public class AppDependencyMigration : IAppDependencyMigration
    {
        private IRegistryManager RegistryManager { get; set; }

        private IAppDependencyProvider AppDependencyProvider { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="registryManager">iregistrymanager</param>
        /// <param name="appDependencyProvider">iappdependencyprovider</param>
        public AppDependencyMigration(IRegistryManager registryManager,
            IAppDependencyProvider appDependencyProvider)
        {
            this.RegistryManager = registryManager;
            this.AppDependencyProvider = appDependencyProvider;
        }

        /// <summary>
        /// Synchronize registry app dependencies to litedb
        /// </summary>
        /// <returns> task</returns>
        public async Task SyncAppDependenciesAsync()
        {
            var appDependencies = new List<AppDependencyModel>();
            // Picks the 64-bit view on a 64-bit OS, so a 32-bit process reads the native hive
            // rather than the WOW64-redirected one.
            RegistryView registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using var parentKey = this.RegistryManager.OpenBaseKey(RegistryHive.LocalMachine, registryView);
            using var userKey = this.RegistryManager.OpenSubKey(parentKey, @"SOFTWARE\LanvaRenMDM\AppDeploymentAgent");
            if (userKey != null)
            {
                // Only child keys prefixed "S-" are visited; any other name under the agent key is
                // ignored.
                IList<string> keyNames = this.RegistryManager.GetSubKeyNames(userKey).Where(x => x.StartsWith("S-")).ToList();
                foreach (var keyName in keyNames)
                {
                    using var subKey = this.RegistryManager.OpenSubKey(userKey, keyName);
                    var subKeySubKeyNames = this.RegistryManager.GetSubKeyNames(subKey);
                    foreach (var subKeyName in subKeySubKeyNames ?? Enumerable.Empty<string>())
                    {
                        using var subKeyApp = this.RegistryManager.OpenSubKey(subKey, subKeyName);
                        var referenceDependencies = this.RegistryManager.GetValue(subKeyApp, "ReferencedDependencies")?.ToString();
                        if (!string.IsNullOrWhiteSpace(referenceDependencies))
                        {
                            // Splitting on '}' drops the brace, so it is appended again. For
                            // example, "{A}{B}" yields "{A}" and "{B}". Text between ids stays
                            // attached, so "{A}, {B}" gives "{A}" and ", {B}".
                            foreach (var dependency in referenceDependencies
                                .Split(new[] { '}' }, StringSplitOptions.RemoveEmptyEntries).ToList())
                            {
                                appDependencies.Add(new AppDependencyModel()
                                {
                                    ApplicationId = subKeyName,
                                    DependencyId = dependency + "}",
                                });
                            }
                        }
                    }
                }

                // Runs only when the agent key exists, and then runs even with an empty list.
                // Entries are not deduplicated, so an application listed under two user keys
                // appears twice.
                await this.AppDependencyProvider.AddAppDependenciesAsync(appDependencies).ConfigureAwait(false);
            }
        }
    }
}
