/*
 * Lookup contract returning a message handler by type string, or a data handler by type.
 */
namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    public interface IHubMessageHandlerFactory
    {
        IHubMessageHandler GetHandler(string handlerType);

        IHubDataHandler<T> GetHandler<T>();
    }
}
