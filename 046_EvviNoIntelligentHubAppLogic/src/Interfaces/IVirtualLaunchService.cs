/*
 * Declares a virtual launch of an entitlement with a password, which returns a boolean.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IVirtualLaunchService
    {
        Task<bool> LaunchEntitlementAsync(Entitlement entitlement, string password);
    }
}
