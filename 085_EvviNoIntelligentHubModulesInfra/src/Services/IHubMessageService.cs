using System;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;


namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Hub Message Handlers for the expected Hub messages xApp will handle for this message subscription
    /// </summary>
    public interface IHubMessageService : IDisposable
    {
        /// <summary>
        /// Default message handler for a Single message Subscription.
        /// The Request will be deserialized for us based on the type T defined in the XApp.
        /// The transaction route will return the response to the bridge that will be understood by ClientPlatform
        /// The Subscription will return the Response over the bridge and give it to Client Platform to return to the 
        /// calling component that initiated the message request. The Response will then be deserialized to type T1 
        /// and available to the calling component for processing </summary>
        /// <returns></returns>
        Task<HubResponse> HandleHubMessage(HubMessage hubMessage);

        /// <summary>
        /// Default message handler Fire-and-forget (no response) expected when sending a PublishEvent message to any 
        /// subscribed component(s). This message is broadcast for any consumers to acknowledge Hub message events.
        /// The request will be deserialized for us based on the type T1 defined in the XApp.
        /// The transaction route will route the response to the bridge that will be understood by ClientPlatform but 
        /// since the caller ust be an Event we will not get the response in this case. Otherwise you would have initiated
        /// the request as a SendMessage with a subscription to handle the request and a response.
        /// We would never know the response got routed when the caller initiated with a PublishEvent message. 
        /// </summary>
        /// <param name="hubMessage"></param>
        void HandleHubEvent(HubMessage hubMessage);

        /// <summary>
        /// A helper method that accepts a full hydration cache object string in json for generic types along with other details like
        /// cachename and dataname.
        /// sample: "cache" : "LostAndFound", "dataName" : "DeviceLocationDetails", "DataHash"
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="messageid"></param>
        /// <param name="cacheName"></param>
        /// <param name="dataName"></param>
        /// <param name="datahash"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        Task HandleHubDataChange<T>(string messageid, string cacheName, string dataName, string datahash, T data);
    }
}
