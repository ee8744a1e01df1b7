using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// API to call tenant customization
    /// </summary>
    public interface ITenantCustomizationApi
    {
        /// <summary>
        /// Performs a tenant customization.
        /// </summary>
        /// <param name="refreshCache">The refresh cache.</param>
        /// <returns></returns>
        Task<HttpResponseMessage> CallTenantCustomizationApiAsync(bool refreshCache = false);
    }
}
