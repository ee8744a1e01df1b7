using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Apis
{
    /// <summary>
    /// Returns the raw user details response; the caller parses it.
    /// </summary>
    public interface IUserInfoApi
    {
        Task<HttpResponseMessage> CallUserInfoApiAsync();
    }
}
