/*
 * Declares an approval dialog for an entitlement tile, which returns its outcome as a
 * ContentMessageDialogResult.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IAppApprovalDialogService
    {
        Task<ContentMessageDialogResult> ShowAsync(EntitlementTile entitlement);
    }
}
