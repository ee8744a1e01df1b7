using System;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Disposable because the decrypted response is held in memory.
    /// </summary>
    public interface ITenantCustomizationService : IDisposable
    {
        /// <summary>
        /// Retrieves tenant customization and caches it based on asymettric access
        /// Decrypts and caches the response on memory
        /// </summary>
        Task<FeatureCustomizationResponse> GetTenantCustomizationInfoAsync();
    }
}
