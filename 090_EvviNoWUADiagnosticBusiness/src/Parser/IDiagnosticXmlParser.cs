using System.Collections.Generic;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
namespace EvviNo.WUA.Diagnostic.Business.Parser
{
    /// <summary>
    /// Contract for reading a diagnostics request XML string into options, and looking up single
    /// package items by id.
    /// </summary>
    public interface IDiagnosticXmlParser
    {
        /// <summary>
        /// Parses and build diagnostics option object model from PipeMessage Data (diagnosticXml)
        /// </summary>
        /// <param name="diagnosticXml">diagnosticXml data as string</param>
        /// <param name="packageTypes">List of valid Diagnostics options</param>
        /// <returns>DiagnosticsOption</returns>
        DiagnosticsOption ParseDiagnosticsOption(string diagnosticXml, List<PackageType> packageTypes);

        /// <summary>
        /// GetPackageItem by PackageItem
        /// </summary>
        /// <returns>PackageItem</returns>
        PackageItem GetPackageItem(int packageItemId, string diagnosticXml);
    }
}
