using Intel.Ccs.ClientCollector.Core;

namespace Intel.Ccs.Client.Discovery
{
    /// <summary>
    /// Provides service for AF request and get manifest.
    /// </summary>
    internal interface IManifestService
    {
        ManifestResponse GetManifest();
    }
}
