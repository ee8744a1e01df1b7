/*
 * Reads a registry key's values and, recursively, its subkeys into a RegistryKeyResult tree,
 * flattening every value to text. Lists of such trees are serialized as JSON into a file that
 * CreateRegistryFile prepares. Callers create the file first, fill results with ReadRegistry, then
 * write them with either the synchronous or the asynchronous writer. Read errors are logged and
 * the partly filled result is returned, so one unreadable key does not stop its siblings.
 */
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;

namespace EvviNo.WUA.Diagnostic.Business.DeviceRegistry.Helper
{
    /// <summary>
    /// Represents a registry collection helper.
    /// </summary>
    public class RegistryCollectionHelper : IRegistryCollectionHelper
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IRegistryManager registryManager;
        private readonly ILogger<RegistryCollectionHelper> logger;

        /// <summary>
        /// Chains to the full constructor with a logger from the shared Log factory.
        /// </summary>
        public RegistryCollectionHelper(IFileSystemWrapper fileSystem, IRegistryManager registryManager)
            : this(fileSystem, registryManager, Log.CreateLogger<RegistryCollectionHelper>())
        {
        }

        public RegistryCollectionHelper(IFileSystemWrapper fileSystem, IRegistryManager registryManager, ILogger<RegistryCollectionHelper> logger)
        {
            this.fileSystemWrapper = fileSystem;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Create registry file.
        /// </summary>
        /// <param name="directoryPath">directory path.</param>
        /// <returns>registry file path.</returns>
        public string CreateRegistryFile(string directoryPath)
        {
            // The directory is created before the empty RegistryExport.txt, and the creation
            // stream is disposed so the writer can open the file later.
            this.fileSystemWrapper.CreateDirectory(directoryPath);
            var filePath = Path.Combine(directoryPath, "RegistryExport.txt");
            this.fileSystemWrapper.CreateFile(filePath).Dispose();
            return filePath;
        }

        /// <summary>
        /// Read registry keys and its sub keys.
        /// </summary>
        /// <param name="regKey">Registry key details.</param>
        /// <param name="parentKey">Parent registry key.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="isSubKeyRequired">Flag to determine whether to fetch sub keys.</param>
        /// <returns>Registry details.</returns>
        public RegistryKeyResult ReadRegistry(RegistryKeyResult regKey, RegistryKey parentKey, RegistryView view, bool isSubKeyRequired = true)
        {
            try
            {
                // OpenSubKey returns null for a missing key; the null-conditional checks below
                // then skip values and subkeys, and the result comes back unchanged. The key stays
                // open until its subkeys have been read from it.
                using (var key = parentKey.OpenSubKey(regKey.KeyName))
                {
                    if (key?.ValueCount > 0)
                    {
                        // For example, a binary value holding the bytes 0x01 and 0xAB is stored as
                        // 01-AB.
                        foreach (var valueName in this.registryManager.GetValueNames(key))
                        {
                            object value = this.registryManager.GetValue(key, valueName);
                            // Every registry type is flattened to text; multi-string values are
                            // joined line by line and binary values are written as hex bytes.
                            regKey.Values.Add(valueName, value is string[] lines ? string.Join(Environment.NewLine, lines) : value is byte[] bytes ? BitConverter.ToString(bytes) : Convert.ToString(value));
                        }
                    }

                    // Only the top-level call can turn off subkey reading; recursive calls use the
                    // default, so once enabled the whole subtree is read.
                    if (isSubKeyRequired && key?.SubKeyCount > 0)
                    {
                        foreach (var subKeyName in this.registryManager.GetSubKeyNames(key))
                        {
                            RegistryKeyResult dr = new RegistryKeyResult() { KeyName = subKeyName };
                            // An exception in a nested call is caught inside that call, so the
                            // partly read child is still added and its siblings continue.
                            regKey.SubKeys.Add(this.ReadRegistry(dr, key, view));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The null-conditional keeps the log call itself from throwing when regKey is
                // null.
                this.logger.LogError(e, "Reading Registry failed for Registry {KeyName}", regKey?.KeyName);
            }

            // The same instance that was passed in is returned, filled in place.
            return regKey;
        }

        public void WriteRegistryValues(IList<RegistryKeyResult> results, string filePath)
        {
            using (var writer = this.fileSystemWrapper.GetStreamWriter(filePath, true))
            {
                // The JSON is written compact, unlike the indented environment snapshots.
                writer.Write(JsonConvert.SerializeObject(results));
            }
        }

        public async Task WriteRegistryValuesAsync(IList<RegistryKeyResult> results, string filePath)
        {
            using (var writer = this.fileSystemWrapper.GetStreamWriter(filePath, true))
            {
                // The writer is disposed only after WriteAsync has finished.
                await writer.WriteAsync(JsonConvert.SerializeObject(results));
            }
        }
    }
}
