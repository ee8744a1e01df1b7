using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Common.Rest
{
    /// <summary>
    /// Sees every request a <see cref="RestClient"/> sends, before it goes out and when its response is back.
    /// </summary>
    public interface IRestInterceptor
    {
        /// <summary>
        /// Called before the request is sent (e.g. to sign it).
        /// </summary>
        Task OnRequest(HttpRequestMessage request);

        /// <summary>
        /// Called with the response; returns the response to hand on.
        /// </summary>
        Task<HttpResponseMessage> OnResponse(HttpRequestMessage request, HttpResponseMessage response);
    }
}
