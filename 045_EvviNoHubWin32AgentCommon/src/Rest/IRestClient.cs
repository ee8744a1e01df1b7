using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Common.Rest
{
    /// <summary>
    /// REST client of the agent: every request passes the added interceptors; the error handler, when
    /// given, sees the response before it is returned.
    /// </summary>
    public interface IRestClient
    {
        IRestClient AddInterceptor(IRestInterceptor restInterceptor);

        IRestClient RemoveInterceptor(IRestInterceptor restInterceptor);

        void SetTimeout(TimeSpan timeSpan);

        Task<HttpResponseMessage> GetAsync(string requestUri, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> HeadAsync(string requestUri, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> PostAsync(string requestUri, string body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> PostAsJsonAsync(string requestUri, object body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> PostAsXmlAsync(string requestUri, string body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> PostAsFormUrlAsync(string requestUri, Dictionary<string, string> body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> PostAsByteArrayAsync(string requestUri, byte[] body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> PostAsFilesAsync(string requestUri, IEnumerable<string> files, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> PutAsJsonAsync(string requestUri, object body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);

        Task<HttpResponseMessage> PutAsByteArrayAsync(string requestUri, byte[] body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device);
    }
}
