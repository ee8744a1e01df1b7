/*
 * Declares an asynchronous refresh of hub landing data and a synchronous read that returns the
 * HubLandingV4 data.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IHubLandingMonitor
    {
        Task RefreshHubLandingDataAsync(bool force = false, bool raiseEvents = true);

        HubLandingV4 FetchHubLandingData();
    }
}
