using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.WUA.Diagnostic.Business.DeviceRegistry.Helper
{
    /// <summary>
    /// Interface for registry collection helper.
    /// </summary>
    public interface IRegistryCollectionHelper
    {
        /// <summary>
        /// Create registry file.
        /// </summary>
        /// <returns>registry file path.</returns>
        string CreateRegistryFile(string directoryPath);

        /// <summary>
        /// Read registry keys and its sub keys.
        /// </summary>
        /// <param name="regKey">Registry key details.</param>
        /// <param name="parentKey">Parent registry key.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="isSubKeyRequired">Flag to determine whether to fetch sub keys.</param>
        /// <returns>Registry details.</returns>
        RegistryKeyResult ReadRegistry(RegistryKeyResult regKey, RegistryKey parentKey, RegistryView view, bool isSubKeyRequired = true);

        /// <summary>
        /// Write registry values to file.
        /// </summary>
        /// <param name="results">Registry values to be stored in file.</param>
        /// <param name="filePath">File to which values need to be stored.</param>
        void WriteRegistryValues(IList<RegistryKeyResult> results, string filePath);

        /// <summary>
        /// Write registry values to file asynchronously.
        /// </summary>
        /// <param name="results">Registry values to be stored in file.</param>
        /// <param name="filePath">File to which values need to be stored.</param>
        Task WriteRegistryValuesAsync(IList<RegistryKeyResult> results, string filePath);
    }
}
