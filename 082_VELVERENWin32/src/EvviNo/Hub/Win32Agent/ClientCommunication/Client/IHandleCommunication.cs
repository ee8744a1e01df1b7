/*
 * Contract for a client messaging channel. StartAsync runs it under a cancellation token. Requests
 * wait for a typed response, while events are sent without one. Overloads differ by taking a
 * string message with a payload, or a protobuf IMessage alone or with a correlation id.
 * GetDataAsync and SetDataAsync read and write a named entry in a named cache.
 */
namespace EvviNo.Hub.Win32Agent.ClientCommunication.Client
{
    using System.Threading;
    using System.Threading.Tasks;
    using Google.Protobuf;
    using EvviNo.Hub.Sdk.ClientPlatform.Api;

    public interface IHandleCommunication
    {
        Task StartAsync(CancellationToken cancellation);

        Task<TResponse> PublishRequestAsync<TRequest, TResponse>(string message, TRequest request);

        Task<TResponse> PublishRequestAsync<TRequest, TResponse>(TRequest request) where TRequest : IMessage;

        Task<TResponse> PublishRequestAsync<TRequest, TResponse>(TRequest request, string correlationId)
            where TRequest : IMessage;

        /// <summary>
        /// Untyped form that works directly on the SDK's HubMessage and HubResponse types.
        /// </summary>
        Task<HubResponse> PublishRequestAsync(HubMessage request);

        Task PublishEventAsync(string message);

        Task PublishEventAsync<TContentType>(string message, TContentType content);

        Task PublishEventAsync<TContentType>(TContentType content) where TContentType : IMessage;
        
        Task<T> GetDataAsync<T>(string cacheName, string dataName);

        Task<string> SetDataAsync<T_DataType>(string cacheName, string dataName, T_DataType data);
    }
}
