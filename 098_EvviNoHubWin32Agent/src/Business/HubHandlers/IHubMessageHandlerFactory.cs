

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers
{
    public interface IHubMessageHandlerFactory
    {
        IHubMessageHandler GetHandler(string handlerType);

        IHubDataHandler<T> GetHandler<T>();
    }
}
