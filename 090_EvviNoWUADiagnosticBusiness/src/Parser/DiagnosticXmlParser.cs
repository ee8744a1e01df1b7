/*
 * Converts diagnostic XML into request objects. ParseDiagnosticsOption takes the first Diagnostics
 * element and keeps the Package elements matching the requested types. It then builds each
 * PackageItem's folders, event logs, registry keys and environment entries. GetPackageItem looks
 * up one PackageItem by numeric Id anywhere in the document and uses the same sub-parsers. Most
 * missing attributes fall back to defaults: false, "information", HKLM or Services. An EventLog
 * Name and a RegistryKey SubKey are required, and malformed XML or unknown enum text throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
using LogLevel = VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.LogLevel;

namespace EvviNo.WUA.Diagnostic.Business.Parser
{
    public class DiagnosticXmlParser : IDiagnosticXmlParser
    {
        /// <summary>
        /// Parses Diagnostic Xml into C# object
        /// </summary>
        /// <param name="diagnosticXml">Diagnostic Xml containing parameters to collect logs</param>
        /// <param name="packageTypes"> Specifies which package to collect logs from </param>
        /// <returns>DiagnosticsOption object</returns>
        public DiagnosticsOption ParseDiagnosticsOption(string diagnosticXml, List<PackageType> packageTypes)
        {
            // Descendants finds Diagnostics elements at any depth; when there are none,
            // FirstOrDefault returns null instead of an empty option.
            return XDocument.Parse(diagnosticXml).Descendants("Diagnostics").Select(t =>
            {
                var diagnosticOption = new DiagnosticsOption
                {
                    Packages = ParsePackageSection(packageTypes, t)
                };
                return diagnosticOption;
            }).FirstOrDefault();
        }

        public PackageItem GetPackageItem(int packageItemId, string diagnosticXml)
        {
            // PackageItems whose Id is missing or not an integer never match. If several share the
            // Id the first in document order wins, and no match returns null.
            return XDocument.Parse(diagnosticXml).Descendants("PackageItem")
                .Where(
                    item => int.TryParse(item.Attribute("Id")?.Value, out var pId) &&
                            pId == packageItemId)
                .Select(item => new PackageItem
                {
                    Name = item.Attribute("Name")?.Value,
                    Id = item.Attribute("Id")?.Value,
                    Folders = ParseFolderSection(item),
                    EventLogs = ParseEventLogSection(item),
                    RegistryKeys = ParseRegistrySection(item),
                    Environments = ParseEnvironmentSection(item)
                }).FirstOrDefault();
        }

        /// <summary>
        /// Parses Package element section from Xml
        /// </summary>
        /// <param name="packageTypes">Specifies which package to collect logs from </param>
        /// <param name="packages"></param>
        /// <returns>A list of package</returns>
        private List<Package> ParsePackageSection(List<PackageType> packageTypes, XElement packages)
        {
            return packages.Descendants("Package").Where(package =>
            {
                // A null or empty type list, or any list containing Custom, keeps every Package.
                // Otherwise a Package is kept only if its Type attribute equals an enum name
                // exactly, case-sensitive; for example, [Custom, X] keeps all Packages.
                if (packageTypes is { Count: > 0 } &&
                    !packageTypes.Any(packageType => packageType == PackageType.Custom))
                {
                    return packageTypes.Select(packageType => packageType.ToString())
                        .Any(packageType => packageType == package.Attribute("Type")?.Value);
                }

                return true;
            }).Select(package => new Package
            {
                Name = package.Attribute("Type")?.Value,
                PackageItems = ParsePackageItemSection(package)
            }).ToList();
        }

        /// <summary>
        /// Parses PackageItem element section from Xml
        /// </summary>
        /// <param name="package"></param>
        /// <returns>a list of package items</returns>
        private List<PackageItem> ParsePackageItemSection(XElement package)
        {
            // Descendants is used rather than Elements, so PackageItems nested at any depth under
            // the Package are collected.
            return package?.Descendants("PackageItem").Select(packageItems => new PackageItem
            {
                Name = packageItems.Attribute("Name")?.Value,
                Id = packageItems.Attribute("Id")?.Value,
                Folders = ParseFolderSection(packageItems),
                EventLogs = ParseEventLogSection(packageItems),
                RegistryKeys = ParseRegistrySection(packageItems),
                Environments = ParseEnvironmentSection(packageItems)
            }).ToList();
        }

        /// <summary>
        /// Parses Folder element section from Xml
        /// </summary>
        /// <param name="packageItems"></param>
        /// <returns>a list of folders</returns>
        private List<Folder> ParseFolderSection(XElement packageItems)
        {
            return packageItems.Descendants("Folder").Select(folder =>
                new Folder
                {
                    IsUserPath = Convert.ToBoolean(folder.Attribute("IsUserFolder")?.Value),
                    Path =  Convert.ToBoolean(folder.Attribute("IsUserFolder")?.Value)
                        ? folder.Attribute("Path")?.Value
                        : Environment.ExpandEnvironmentVariables(folder.Attribute("Path")?.Value),
                    FileFilter = folder.Attribute("FileFilter")?.Value,
                    LogLevel =
                        (LogLevel)Enum.Parse(typeof(LogLevel),
                            folder.Attribute("LogLevel")?.Value ?? "information", true)
                }).ToList();
        }

        /// <summary>
        /// Parses EventLog section from Xml
        /// </summary>
        /// <param name="packageItems"></param>
        /// <returns>a list of event logs</returns>
        private List<EventLog> ParseEventLogSection(XElement packageItems)
        {
            return packageItems
                .Descendants("EventLog").Select(
                    eventLogs => new EventLog
                    {
                        Name = eventLogs.Attribute("Name").Value,
                        TimeBegin = Convert.ToInt16(eventLogs.Attribute("TimeBegin")?.Value),
                        TimeEnd = Convert.ToInt16(eventLogs.Attribute("TimeEnd")?.Value),
                        LogLevel = (LogLevel)Enum.Parse(typeof(LogLevel),
                            eventLogs.Attribute("LogLevel")?.Value ?? "information", true)
                    }).ToList();
        }

        /// <summary>
        /// Parses Registry section from Xml
        /// </summary>
        /// <param name="packageItems"></param>
        /// <returns>a list of registry keys</returns>
        private List<RegistryKey> ParseRegistrySection(XElement packageItems)
        {
            return packageItems
                .Descendants("RegistryKey").Select(registryKey => new RegistryKey
                {
                    Hive = (HiveType)Enum.Parse(typeof(HiveType),
                        registryKey.Attribute("Key")?.Value ?? "HKLM", true),
                    Win64 = Convert.ToBoolean(registryKey.Attribute("Win64")?.Value),
                    Recurse = Convert.ToBoolean(registryKey.Attribute("Recurse")?.Value),
                    SubKey = registryKey.Attribute("SubKey").Value
                }).ToList();
        }

        private List<EnvironmentLog> ParseEnvironmentSection(XElement packageItems)
        {
            return packageItems.Descendants("Environment").Select(
                environment => new EnvironmentLog()
                {
                    Type = (EnvironmentType)Enum.Parse(typeof(EnvironmentType),
                        environment.Attribute("Type")?.Value ?? "Services", true)
                }
            ).ToList();
        }
    }
}
