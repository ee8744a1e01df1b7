/*
 * HTTP client contract: a raw send plus GET, POST, PUT and DELETE, each cancellable and falling
 * back to the default token when none is given. Non-generic calls return the HttpResponseMessage
 * for the caller to inspect. Generic overloads take or yield a reference-type object instead, so
 * turning objects into request bodies and responses into objects is left to the implementation.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Abstractions
{
  public interface IService
  {
    Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage,
      CancellationToken cancellationToken = default(CancellationToken));

    Task<HttpResponseMessage> GetAsync(string requestUri,
      CancellationToken cancellationToken = default(CancellationToken));

    /// <summary>
    /// Yields a T instead of the raw message; how T is produced is up to the implementation.
    /// </summary>
    Task<T> GetAsync<T>(string requestUri,
      CancellationToken cancellationToken = default(CancellationToken))
      where T : class;

    Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content,
      CancellationToken cancellationToken = default(CancellationToken));

    Task PostAsync<T>(string requestUri, T objectBody,
      CancellationToken cancellationToken = default(CancellationToken))
      where T : class;

    Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content,
      CancellationToken cancellationToken = default(CancellationToken));

    Task PutAsync<T>(string requestUri, T objectBody,
      CancellationToken cancellationToken = default(CancellationToken))
      where T : class;

    Task<HttpResponseMessage> DeleteAsync(string requestUri,
      CancellationToken cancellationToken = default(CancellationToken));
  }
}
