using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Fetches branding, with an unauthenticated variant and an authenticated variant. The raw
    /// response is returned to the caller.
    /// </summary>
    public interface IBrandingApi
    {
        /// <summary>
        /// Method used to call the GreenBox branding endpoint
        /// </summary>
        Task<HttpResponseMessage> GetBrandingAsync();

        /// <summary>
        /// Method used to call the GreenBox branding endpoint with authenticated end point
        /// </summary>
        Task<HttpResponseMessage> GetBrandingAuthAsync();
    }
}
