using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    public interface IEmailProviderSelector
    {
        Task<IEmailProvider> SelectBestProviderAsync();

        Task<IList<IEmailProvider>> GetAvailableProvidersAsync();

        Task<IEmailProvider> SelectProviderByNameAsync(string providerName);
    }
}
