using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Apis
{
    /// <summary>
    /// Returns the raw feature customization response; the caller parses it.
    /// </summary>
    public interface IFeatureCustomizationApi
    {
        Task<HttpResponseMessage> CallFeatureCustomizationApiAsync();
    }
}
