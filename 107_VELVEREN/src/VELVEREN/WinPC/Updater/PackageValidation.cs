/*
 * Compares the installed agent files with the JSON manifest kept in the agent binary folder and
 * collects the differences. ValidateAgentInstallation loads the manifest and hands each entry to
 * ValidateFile, which compares timestamp, version and hash and adds mismatches to one dictionary
 * keyed by full path. A null result means the manifest is missing or loading failed; an empty
 * dictionary means no file showed a version or hash difference.
 */
namespace VELVEREN.WinPC.Updater
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    using VELVEREN.Win32.Utilities.Wrapper.Abstract;

    using Microsoft.Extensions.Logging;

    using Newtonsoft.Json;

    using EvviNo.Hub.Common;
    using EvviNo.Hub.UpdateManager;

    public class PackageValidation : IPackageValidation
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IUpdateWindowsAgent updateWindowsAgent;
        private readonly ILogger<PackageValidation> logger;

        public PackageValidation(IFileSystemWrapper fileSystemWrapper, IUpdateWindowsAgent updateWindowsAgent, ILogger<PackageValidation> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.updateWindowsAgent = updateWindowsAgent;
            this.logger = logger;
        }

        public Dictionary<string, ManifestFileProps> ValidateAgentInstallation()
        {
            try
            {
                string binaryPath = this.updateWindowsAgent.AgentBinaryPath;
                Dictionary<string, ManifestFileProps> diffs = new Dictionary<string, ManifestFileProps>();

                string agentManifestFile = Path.Combine(binaryPath, "Agent.Manifest.json");

                this.logger.LogInformation("Validating: {binaryPath}", binaryPath);
                this.logger.LogInformation("Validation source: {agentManifestFile}", agentManifestFile);

                if (!this.fileSystemWrapper.IsFileExists(agentManifestFile))
                {
                    this.logger.LogError("Agent manifest file not found at: {agentManifestFile}", agentManifestFile);
                    return null;
                }

                // Keys are file paths relative to the binary folder; a manifest whose text is just
                // null deserializes to null, so the loop throws and the outer catch returns null.
                Dictionary<string, ManifestFileProps> manifest = JsonConvert.DeserializeObject<Dictionary<string, ManifestFileProps>>(this.fileSystemWrapper.ReadAllText(agentManifestFile));

                foreach (var file in manifest)
                {
                    // A file whose check throws is logged inside ValidateFile and left out of
                    // diffs, and the loop continues with the next entry.
                    this.ValidateFile(Path.Combine(binaryPath, file.Key), file.Value, ref diffs);
                }

                this.logger.LogInformation("Validation completed. Diffs: {diffCount}", diffs?.Count);
                return diffs;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception validating agent installation.");
            }

            return null;
        }

        /// <summary>
        /// Reads hash, write time and version before comparing, so any read failure skips every
        /// comparison for that file; diffs is shared across calls and only ever added to.
        /// </summary>
        private void ValidateFile(string filePath, ManifestFileProps expectedProps, ref Dictionary<string, ManifestFileProps> diffs)
        {
            try
            {
                string hash = this.fileSystemWrapper.GetFileHash(filePath);
                // The u pattern renders yyyy-MM-dd HH:mm:ssZ in UTC with invariant culture, so the
                // manifest timestamp must use that exact form, to the second, to match.
                string timestamp = this.fileSystemWrapper.GetLastWriteTime(filePath).ToUniversalTime().ToString("u", CultureInfo.InvariantCulture);
                string version = this.fileSystemWrapper.GetFileVersion(filePath);

                this.logger.LogTrace("Validating file: {filePath}", filePath);

                ManifestFileProps fileProps = null;
                if (timestamp != expectedProps.Timestamp)
                {
                    this.logger.LogWarning(
                        "Manifest difference found (timestamp): {filePath}, expected: {expectedVersion}, found: {actualVersion}",
                        filePath,
                        expectedProps.Timestamp,
                        timestamp);
                    fileProps = new ManifestFileProps { Timestamp = timestamp };
                }

                // Null on both sides counts as equal, so a file without version info matches a
                // manifest entry without one.
                if (version?.ToString() != expectedProps.Version)
                {
                    this.logger.LogWarning(
                        "Manifest difference found (version): {filePath}. Expected: {expectedVersion}, found: {actualVersion}",
                        filePath,
                        expectedProps.Version,
                        version);
                    fileProps ??= new ManifestFileProps();
                    // A missing version is stored as the text null so Version stays non-null and
                    // the final check records the file.
                    fileProps.Version = version ?? "null";
                }

                // Case-insensitive, so hash strings that differ only in letter case match.
                if (!hash.Equals(expectedProps.Hash, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.logger.LogWarning(
                        "Manifest difference found (hash): {filePath}. Expected: {expectedHash}, found: {actualHash}",
                        filePath,
                        expectedProps?.Hash,
                        hash);
                    fileProps ??= new ManifestFileProps();
                    fileProps.Hash = hash;
                }

                // Only version or hash differences are recorded; a file whose timestamp alone
                // differs is logged but left out, while a hash mismatch is added with its
                // timestamp too if that also differed.
                if (fileProps?.Hash != null || fileProps?.Version != null)
                {
                    diffs.Add(filePath, fileProps);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception validating file: {filePath}", filePath);
            }
        }
    }
}
