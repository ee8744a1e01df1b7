using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// API to call User Deatils
    /// </summary>
    public interface IUserInfoApi
    {
        /// <summary>
        /// Gets the user details.
        /// </summary>
        /// <returns></returns>
        Task<HttpResponseMessage> CallUserInfoApiAsync();
    }
}
