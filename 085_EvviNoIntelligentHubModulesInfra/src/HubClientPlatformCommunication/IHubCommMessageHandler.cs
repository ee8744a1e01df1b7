/*
 * Callback contract that receives a request id; queues accept it through RegisterMessageHandler.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication
{
    public interface IHubCommMessageHandler
    {
        void SendMessageToView(string requestId);
    }
}
