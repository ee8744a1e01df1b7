using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Returns the raw feature customization response. The caller parses it.
    /// </summary>
    public interface IFeatureCustomizationApi
    {
        /// <summary>
        ///     Call feature customization api and return result
        /// </summary>
        Task<HttpResponseMessage> CallFeatureCustomizationApiAsync();
    }
}
