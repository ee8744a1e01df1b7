/*
 * Builds one zip of diagnostics for a log request. When default collection is on, the caller's
 * package list is replaced by the one parsed from Diagnostics.xml in the agent binary folder.
 * CollectLogs then makes a folder per package and per selected item under a fresh temp directory.
 * It hands each item to every injected IDiagnosticCollector, and each collector writes its own
 * files there. The timestamped folder is zipped beside itself and deleted, and the zip path is
 * returned; any failure is logged and yields an empty string.
 */
namespace EvviNo.WUA.Diagnostic.Business.LogAggregator
{
    using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using Microsoft.Extensions.Logging;

    using EvviNo.WUA.Diagnostic.Business.Parser;
    using System.Collections.Generic;
    using System.IO;
    using System;
    using System.Linq;
    using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;

    /// <summary>
    /// <b>Aggregator</b> class provides functionalities to aggregate logs from disk and/or other sources based on configuration.
    /// </summary>
    public class Aggregator : IAggregator
    {
        private readonly IHelper helper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IDiagnosticXmlParser diagnosticXmlParser;
        private readonly IEnumerable<IDiagnosticCollector> diagnosticCollectors;
        private readonly ILogger<Aggregator> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="Aggregator"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">Instance of <see cref="IFileSystemWrapper"/>.</param>
        /// <param name="diagnosticXmlParser">Instance of <see cref="IDiagnosticXmlParser"/>.</param>
        /// <param name="diagnosticCollectors">list of <see cref="IDiagnosticCollector"/>.</param>
        /// <param name="helper">Instance of <see cref="IHelper"/>.</param>
        /// <param name="logger"><see cref="ILogger"/> instance.</param>
        public Aggregator(IFileSystemWrapper fileSystemWrapper, IDiagnosticXmlParser diagnosticXmlParser, IEnumerable<IDiagnosticCollector> diagnosticCollectors, IHelper helper, ILogger<Aggregator> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.diagnosticXmlParser = diagnosticXmlParser;
            this.diagnosticCollectors = diagnosticCollectors;
            this.helper = helper;
            this.logger = logger;
        }

        public string AggregateLogs(DiagnosticsOption diagnosticOption, bool useDefaultCollection = true)
        {
            string compressedFilePath = string.Empty;
            try
            {
                // Only Packages is replaced; the LogRequest, with its package type, component
                // filter and time range, is kept from the caller.
                if (useDefaultCollection)
                {
                    diagnosticOption.Packages = this.FetchDefaultDiagnosticOption(diagnosticOption.LogRequest).Packages;
                }

                string outputPath = this.CollectLogs(diagnosticOption);

                // CollectLogs returns an empty string only for a null option, so a run that
                // gathered no files is still zipped.
                if (!string.IsNullOrEmpty(outputPath))
                {
                    compressedFilePath = this.CompressLogs(outputPath);
                    // The collected folder is deleted recursively after zipping; the zip sits one
                    // level up in the random root folder, which is left in place.
                    this.fileSystemWrapper.DeleteDirectory(outputPath, true);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Log Aggregation failed.");
            }

            return compressedFilePath;
        }

        private DiagnosticsOption FetchDefaultDiagnosticOption(LogRequest logRequest)
        {
            try
            {
                DiagnosticsOption diagnosticsOption = new DiagnosticsOption();
                // The XML is read from disk on every call, and only the package type named in the
                // request is parsed from it.
                string diagnosticFilePath = Path.Combine(this.helper.AgentBinaryPath, "Diagnostics.xml");
                string diagnosticsXmlString = this.fileSystemWrapper.ReadAllText(diagnosticFilePath);
                diagnosticsOption = this.diagnosticXmlParser.ParseDiagnosticsOption(diagnosticsXmlString, new List<PackageType> { logRequest.PackageType });

                // When the server can't filter by component and the request is for Hub, one more
                // item, fetched from the same XML with id 41, is appended to the Hub package. If
                // no package is named Hub, nothing is added.
                if (logRequest.IsServerSupportsFiltering == false && logRequest.PackageType == PackageType.Hub && diagnosticsOption != null)
                {
                    PackageItem additionalpackage = this.diagnosticXmlParser.GetPackageItem(41, diagnosticsXmlString);
                    diagnosticsOption.Packages.FirstOrDefault(p => p.Name == PackageType.Hub.ToString())?.PackageItems.Add(additionalpackage);
                }

                return diagnosticsOption;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to fetch Default Diagnostic Options.");
                // Returns null after logging, and the caller's own catch then ends the aggregation
                // with an empty path.
                return null;
            }
        }

        private string CollectLogs(DiagnosticsOption diagnosticOption)
        {
            if (diagnosticOption == null)
            {
                this.logger.LogError("Invalid input for collecting Logs.");
                return string.Empty;
            }

            // Path.GetRandomFileName keeps separate runs in separate root folders. The timestamped
            // subfolder, such as Hub_ followed by fourteen yyyyMMddHHmmss digits for a Hub
            // request, is the one that gets zipped.
            string rootDirectoryName = "Diagnostics_EvteTo_Hub_" + Path.GetRandomFileName();
            string rootPackageName = this.GetFolderName(diagnosticOption.LogRequest.PackageType);
            string rootDirectoryPath = Path.Combine(Path.GetTempPath(), rootDirectoryName, $"{rootPackageName}_{DateTime.Now:yyyyMMddHHmmss}");

            foreach (var package in diagnosticOption.Packages)
            {
                // Package folders are normalized: a name equal to System, ignoring case, goes
                // under System and every other name under Hub, so several packages can share one
                // folder.
                string packageName = package.Name.Equals(PackageType.System.ToString(), StringComparison.OrdinalIgnoreCase) ? PackageType.System.ToString() : PackageType.Hub.ToString();
                var packageDirectory = this.fileSystemWrapper.CreateDirectory(Path.Combine(rootDirectoryPath, packageName));

                foreach (var packageItem in package.PackageItems)
                {
                    // An item is collected when the server doesn't filter, when no components are
                    // requested, when Component.None is requested, or when the item's Id parses to
                    // a requested Component. For example, with filtering on and only component A
                    // requested, an item whose Id is B is skipped.
                    if (!diagnosticOption.LogRequest.IsServerSupportsFiltering || !diagnosticOption.LogRequest.Components.Any()
                        || diagnosticOption.LogRequest.Components.Contains(Component.None)
                        || (Enum.TryParse(packageItem.Id, out Component component) && diagnosticOption.LogRequest.Components.Contains(component)))
                    {
                        this.logger.LogInformation("Collecting logs for " + packageItem.Name);
                        // Each selected item gets its own folder named after the item, and every
                        // collector receives that folder together with the request's time range.
                        var packageItemDirectory = this.fileSystemWrapper.CreateDirectory(Path.Combine(packageDirectory.FullName, packageItem.Name));

                        // Every collector sees every selected item; a collector with nothing to do
                        // returns without writing, as RegistryCollector does for an item without
                        // registry keys.
                        foreach (var collector in this.diagnosticCollectors)
                        {
                            collector.Collect(packageItem, diagnosticOption.LogRequest.StartTime, diagnosticOption.LogRequest.EndTime, packageItemDirectory.FullName);
                        }
                    }
                }
            }

            return rootDirectoryPath;
        }

        private string GetFolderName(PackageType packageType)
        {
            string packageName;

            // Any package type not listed here falls back to the System folder name.
            switch (packageType)
            {
                case PackageType.Hub:
                    packageName = "Hub";
                    break;
                case PackageType.System:
                    packageName = "System";
                    break;
                case PackageType.FilesOnly:
                    packageName = "Additional";
                    break;
                case PackageType.HubAndSystem:
                    packageName = "Hub_System";
                    break;
                default:
                    packageName = "System";
                    break;
            }

            return packageName;
        }

        private string CompressLogs(string directoryPath)
        {
            // The zip is a sibling of the collected folder with .zip appended, so it survives that
            // folder's deletion.
            string zipFileName = directoryPath + ".zip";
            this.fileSystemWrapper.ZipDirectory(directoryPath, zipFileName);
            return zipFileName;
        }
    }
}
