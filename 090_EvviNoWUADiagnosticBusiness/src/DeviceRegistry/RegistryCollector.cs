/*
 * Collects the registry keys listed in a package item and writes their values into one file in the
 * item's output folder. RegistryKey in this file is an alias for RegistryKeyResult, not
 * Microsoft.Win32.RegistryKey. For each requested key, the collector opens the base key of the
 * given hive in the 32-bit or 64-bit view through IRegistryManager. IRegistryCollectionHelper then
 * reads the subkey into a result, recursively when asked, and the result's name is prefixed with
 * the base key's name. All three Collect entry points run the same path and ignore any time range,
 * and every exception is logged and swallowed so a failure never reaches the caller.
 */
namespace EvviNo.WUA.Diagnostic.Business.DeviceRegistry
{
    using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
    using Microsoft.Extensions.Logging;

    using EvviNo.WUA.Diagnostic.Business.DeviceRegistry.Helper;
    using System;
    using System.Collections.Generic;
    using Microsoft.Win32;
    using RegistryKey = VELVEREN.Win32.Agent.Entity.Diagnostic.Response.RegistryKeyResult;
    using VELVEREN.Win32.Utilities.RegistryManager;

    /// <summary>
    /// <c>RegistryCollector</c> class to write the provided registry key values to the folder provided in the disk.
    /// </summary>
    public class RegistryCollector : IDiagnosticCollector
    {
        private readonly IRegistryCollectionHelper registryCollectionHelper;
        private readonly ILogger<RegistryCollector> logger;
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryCollector"/> class.
        /// </summary>
        /// <param name="registryCollectionHelper">Instance of <see cref="IRegistryCollectionHelper"/>.</param>
        /// <param name="registryManager">Instance of <see cref="IRegistryManager"/>.</param>
        /// <param name="logger"><see cref="ILogger"/> instance. </param>
        public RegistryCollector(IRegistryCollectionHelper registryCollectionHelper, IRegistryManager registryManager, ILogger<RegistryCollector> logger)
        {
            this.registryCollectionHelper = registryCollectionHelper;
            this.logger = logger;
            this.registryManager = registryManager;
        }

        public void Collect(PackageItem packageItem, string tempOutputPath)
        {
            try
            {
                // Items without registry keys are skipped before any file is created, so no empty
                // registry file appears for them.
                if (packageItem.RegistryKeys.Count == 0)
                {
                    return;
                }

                IList<RegistryKey> modelsList = this.CollectHelper(packageItem);

                // The registry file is created once per item, after every key has been read, and
                // all results are written to that single file.
                if (modelsList != null)
                {
                    string registryFile = this.registryCollectionHelper.CreateRegistryFile(tempOutputPath);
                    this.registryCollectionHelper.WriteRegistryValues(modelsList, registryFile);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Registry collection failed.");
            }
        }

        /// <summary>
        /// startTime and endTime are ignored, and registry values are read as they are at the time
        /// of the call.
        /// </summary>
        public void Collect(PackageItem packageItem, DateTime startTime, DateTime endTime, string tempOutputPath)
        {
            this.Collect(packageItem, tempOutputPath);
        }

        public void CollectLatest(PackageItem packageItem, string tempOutputPath)
        {
            this.Collect(packageItem, tempOutputPath);
        }

        private IList<RegistryKey> CollectHelper(PackageItem packageItem)
        {
            if (packageItem.RegistryKeys.Count == 0)
            {
                return null;
            }

            IList<RegistryKey> resultList = new List<RegistryKey>();

            foreach (var registryKey in packageItem.RegistryKeys)
            {
                // Trailing backslashes are stripped from the subkey, so SOFTWARE\Foo\\ becomes
                // SOFTWARE\Foo, and a null SubKey stays null.
                RegistryKey result = new ()
                {
                    KeyName = registryKey.SubKey?.TrimEnd('\\', '\\'),
                };
                // Win64 selects the 64-bit view and anything else the 32-bit view, and the same
                // view is passed on to ReadRegistry.
                RegistryView registryView = registryKey.Win64 ? RegistryView.Registry64 : RegistryView.Registry32;
                // Hive is cast directly to RegistryHive, so its numeric value must match that
                // enum; the base key is disposed after each key is read.
                using (var key = this.registryManager.OpenBaseKey((RegistryHive)registryKey.Hive, registryView))
                {
                    var temp = this.registryCollectionHelper.ReadRegistry(result, key, registryView, registryKey.Recurse);
                    // The final name is the base key's name, a backslash and the trimmed subkey;
                    // for example, a base name HKEY_LOCAL_MACHINE and subkey SOFTWARE\Foo give
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Foo.
                    temp.KeyName = key?.Name + @"\" + temp.KeyName;
                    resultList.Add(temp);
                }
            }

            return resultList;
        }
    }
}
