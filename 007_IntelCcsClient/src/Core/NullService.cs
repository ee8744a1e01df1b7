/*
 * Implements IService without any network traffic. Every method ignores its URI, content and
 * cancellation token and returns an already completed task.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Core
{
    /// <summary>
    /// This class implement an empty service interface, this class
    /// is used, for avoid unnecessary exception.
    /// </summary>
    internal class NullService : IService
    {
        /// <inheritdoc />
        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage,
            CancellationToken cancellationToken = default)
        {
            // A freshly constructed HttpResponseMessage carries status 200 OK and no content, so
            // callers that check the status see success.
            return Task.FromResult(new HttpResponseMessage());
        }

        /// <inheritdoc />
        public Task<HttpResponseMessage> GetAsync(string requestUri,CancellationToken cancellationToken = default)
        {
            return Task.FromResult(new HttpResponseMessage());
        }

        /// <inheritdoc />
        public Task<T> GetAsync<T>(string requestUri, CancellationToken cancellationToken = default) where T : class
        {
            // The typed GET returns default, which is null because T is constrained to class
            // types; callers must handle a null body.
            return Task.FromResult<T>(default);
        }

        /// <inheritdoc />
        public Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content,
            CancellationToken cancellationToken = default)
        {
            return Task.FromResult(new HttpResponseMessage());
        }

        /// <inheritdoc />
        public Task PostAsync<T>(string requestUri, T objectBody, CancellationToken cancellationToken = default)
            where T : class
        {
            // A Task<object> is returned as a plain Task, so the caller only awaits a completed
            // task with nothing to read.
            return Task.FromResult(new object());
        }

        /// <inheritdoc />
        public Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content,
            CancellationToken cancellationToken = default)
        {
            return Task.FromResult(new HttpResponseMessage());
        }

        /// <inheritdoc />
        public Task PutAsync<T>(string requestUri, T objectBody, CancellationToken cancellationToken = default)
            where T : class
        {
            return Task.FromResult(new object());
        }

        /// <inheritdoc />
        public Task<HttpResponseMessage> DeleteAsync(string requestUri, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(new HttpResponseMessage());
        }
    }
}
