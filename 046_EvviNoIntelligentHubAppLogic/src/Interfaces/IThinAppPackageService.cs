/*
 * Declares a fetch of the thin apps in a package from its URL, which returns an
 * EntitlementRootobject.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IThinAppPackageService
    {
        Task<EntitlementRootobject> FectchThinappsInPackageAsync(string appsInPackageUrl);
    }
}
