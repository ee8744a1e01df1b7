using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
using Microsoft.Win32;

namespace EvviNo.WUA.Diagnostic.Business.DeviceRegistry.Helper
{
    /// <summary>
    /// Contract for collecting registry keys into an XML file; callers create the file first, then
    /// read keys and write the collected results to that file path.
    /// </summary>
    public interface IRegistryCollectionHelper
    {
        /// <summary>
        /// Create empty XmlFile for Rgistry Keys
        /// </summary>
        /// <returns>empty Registry xml file</returns>
        string CreateRegistryFile(string directoryPath);

        /// <summary>
        /// To Read Registry values
        /// </summary>
        RegistryKeyResult ReadRegistry(RegistryKeyResult regKey, RegistryKey parentKey, RegistryView view, bool isSubKeyRequired = true);

        /// <summary>
        /// Write Registry Values to xml file
        /// </summary>
        void WriteRegistryValues(IList<RegistryKeyResult> results, string filePath);

        /// <summary>
        /// Write Registry Values to xml file Async
        /// </summary>
        Task WriteRegistryValuesAsync(IList<RegistryKeyResult> results, string filePath);
    }
}
