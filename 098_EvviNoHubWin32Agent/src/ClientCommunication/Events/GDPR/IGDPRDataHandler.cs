using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.GDPR
{
    public interface IGDPRDataHandler
    {
        Task ShowGDPRPageAndUpdateinDBAsync();
    }
}
