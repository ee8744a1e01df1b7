using Intel.Ccs.ClientCollector.Core;

namespace Intel.Ccs.ClientCollector
{
    /// <summary>
    /// Collector Interface.
    /// </summary>
    public interface ICollectorClient
    {
        /// <summary>
        /// Get manifest for device pass in, using a collector configuration.
        /// </summary>
        /// <param name="device">Devices available through service: 'file', 'api'.</param>
        /// <param name="configJson">Collector configuration in json string format.</param>
        /// <param name="bufferSize">Default buffer size.</param>
        /// <returns>Result of the generated manifest, and manifest data if successful. Otherwise, a corresponding message.</returns>
        ManifestResponse GetManifest(string device, string configJson, int bufferSize = Constants.Collector.DefaultBufferSize);

        /// <summary>
        /// Get manifest for device passed in.
        /// </summary>
        /// <param name="device">Devices available through the service: 'file', 'api'.</param>
        /// <param name="bufferSize">Default buffer size.</param>
        /// <returns>Result of the generated manifest, and manifest data if successful. Otherwise, a corresponding message.</returns>
        ManifestResponse GetManifest(string device, int bufferSize = Constants.Collector.DefaultBufferSize);
    }
}
