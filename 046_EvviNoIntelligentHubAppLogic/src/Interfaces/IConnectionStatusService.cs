/*
 * Declares a synchronous internet connection check that returns a boolean.
 */
using System.Reactive.Linq;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IConnectionStatusService
    {
        bool IsConnectedToInternet();
    }
}
