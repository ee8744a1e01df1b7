/*
 * Contract for posting a manifest response and reporting whether the upload succeeded.
 */
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.ClientCollector.Core;

namespace Intel.Ccs.Collector.Interfaces {
    internal interface IManifestService {
        Task<bool> UploadManifestAsync(IModuleArgs moduleArgs, ManifestResponse manifestResponse, Settings settings);
    }
}
