/*
 * Declares a cancellable entitlement search by text, with an AV entitlements flag that is off by
 * default.
 */
using System.Threading.Tasks;
using System.Threading;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Apis;
public interface ISearchEntitlementsApi
{
    Task<EntitlementRootobject> SearchEntitlementAsync(string searchText, CancellationToken token, bool includeAVEntitlements = false);
}
