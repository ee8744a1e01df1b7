/*
 * Declares one asynchronous call that launches an entitlement by app id.
 */
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface ILaunchService
    {
        Task LaunchEntitlementAsync(string appId);
    }
}
