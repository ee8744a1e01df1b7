using System.Net.Http;

namespace Intel.Ccs.Client.Wrappers
{
    /// <summary>
    /// Creates HTTP clients; a given handler is put in front of the client's own handler.
    /// </summary>
    internal interface IHttpClientWrapperFactory
    {
        IHttpClientWrapper Create(DelegatingHandler handler = null);
    }
}
