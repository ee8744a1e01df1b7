using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Business.Utilities
{
    public interface IWs1CatalogHelper
    {
        Task HandleCatalogEnabledAsync(string messageid, string dataHash, bool data);

        Task CheckAndHandleCatalogEnabledAsync();
    }
}
