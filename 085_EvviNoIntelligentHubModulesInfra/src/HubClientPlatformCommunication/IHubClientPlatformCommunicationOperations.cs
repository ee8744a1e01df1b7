using Google.Protobuf;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication
{
    /// <summary>
    /// Contract for talking to the local client platform. ConnectAsync should succeed before any
    /// send, publish or cache call, and DisconnectAsync belongs in shutdown.
    /// </summary>
    public interface IHubClientPlatformCommunicationOperations
    {
        /// <summary>
        /// Connects to a Hub Client Platform's Launch Session so the application can send/receive messages.
        /// </summary>
        /// <remarks>
        /// This should be ran on your service/application initialization, with a bounded retry policy with backoff.
        /// If connecting to Hub Client Platform fails it could mean that Hub Services is unavailable or
        /// working in a degraded state <para></para>
        /// This method does not accept input parameters since the Client Platform always expects definistive
        /// application properties to be passed in for creating a valid connection.<para></para>
        /// NOTE: These client connection credentials are set in the deployment metadata, e.g. manifest files, and a dev/test environment override.
        ///       Those are the values sent to Client Platform upon creating a client connection.
        /// </remarks>
        /// <returns>A bool indicating Hub Client Platform connection status, returns false if connect failed, otherwise true</returns>
        Task<bool> ConnectAsync();

        /// <summary>
        /// Will disconnect from the current Launch Session of the Client Platform
        /// </summary>
        /// <remarks>
        /// If your service control is managing the App lifecycle then this should be ran during your shutdown process
        /// gracefully shutting down your connection to the Launch Session.
        /// </remarks>
        /// <returns></returns>
        Task<bool> DisconnectAsync();

        /// <summary>
        /// Handles any pre communication actions like opening a connection to hub client platform
        /// </summary>
        /// <returns></returns>
        Task<bool> HandlePrerequisiteAsync();

        /// <summary>
        /// Use this to send async JSON serialized messages with Request/Response (Sync over Async or fire and forget using Void) to other components of Hub Client Platform
        /// Or your other native/container app components.
        /// A Message is defined by a name/type, e.g. GreenbanckHeader and can have Subtypes attached to it to distunguish varaitions.
        /// </summary>
        /// <typeparam name="_Request"></typeparam>
        /// <typeparam name="_Response"></typeparam>
        /// <param name="message">What to name this message, other applications/components can provide a subscription handler for this message name and handle the message accordingly</param>
        /// <param name="request">The body of the request sent to Hub Client Platform and routed to the subscription handler</param>
        /// <returns></returns>
        Task<_Response> SendMessageAsync<_Request, _Response>(string message, _Request request);

        /// <summary>
        /// Used to get data from Hub Client Platform based on the string generic type that is provided. The
        /// extension methods will handle the deserilaization of the response into the appropriate requested
        /// type.
        /// Returns null type when an invalid type is requested.
        /// </summary>
        /// <typeparam name="_ContentType">Data Content type to return.</typeparam>
        /// <returns></returns>
        Task<_ContentType> SendMessageAsync<_ContentType>();

        /// <summary>
        /// Used to SendMessage with HubMessage.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<HubResponse> SendMessageAsync(HubMessage request);

        /// <summary>
        /// Use this to publish an event without content to other components of HubClientPlatform Or your other native/container app components.
        /// </summary>
        /// <param name="messageName"></param>
        /// <returns></returns>
        Task<bool> PublishEventAsync(string messageName);

        /// <summary>
        /// Use this to publish generic but typed events <see cref="T:T1"/> to other components of HubClientPlatform Or your other native/container app components.
        /// Other components can subscribe to a specific event in the event router to receive the event.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="messageName"></param>
        /// <param name="eventContent"></param>
        /// <returns></returns>
        Task<bool> PublishEventAsync<T>(string messageName, T eventContent);

        /// <summary>
        /// Use this to publish google proto buffers <see cref="T:IMessageProto"/> to other components of HubClientPlatform Or your other native/container app components.
        /// Other components can subscribe to a specific event in the event router to receive the event.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventContent"></param>
        /// <returns></returns>
        Task<bool> PublishEventAsync<T>(T eventContent) where T : IMessage<T>;


        /// <summary>
        /// generic wrapper method to get data from any HubDataCache resource past the data type without having to define it in the API.
        /// The caller needs to know what data type deserializes to and defines it in the call.
        /// The data type T is to be the same type as provided from HubDataCache resource and will be deserialized to T
        /// </summary>
        /// <typeparam name="T">Generic type, e.g. string, bool, object, array[1], etc</typeparam>
        /// <param name="cacheName">name of hub cache. E.g. "GreenBox"</param>
        /// <param name="dataName">name of data result in the cache. E.g. "LastKnownEntitlements"</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        Task<T> GetDataAsync<T>(string cacheName, string dataName);

        /// <summary>
        /// generic wrapper method to set data inside any HubDataCache resource without having to define the API.
        /// The caller and getter need to understand the data type deserializes to and defines it in the call.
        /// The data type T is to be the same type related and will be deserialized and serialized to T
        /// </summary>
        /// <typeparam name="T">Generic type, e.g. string, bool, object, array[1], etc</typeparam>
        /// <param name="cacheName">name of hub cache. E.g. "GreenBox"</param>
        /// <param name="dataName">name of data result in the cache. E.g. "LastKnownEntitlements"</param>
        /// <param name="data">data result in the cache. E.g. honestly could be anything.</param>
        /// <returns></returns>
        Task<string> SetDataAsync<T>(string cacheName, string dataName, T data);

        /// <summary>
        /// Unregister the subscriptions
        /// </summary>
        /// <returns />
        Task UnRegisterSubscriptionAsync(string subscriptionName);

    }
}
