/*
 * Declares a dialog that shows a thin app package entitlement and returns a boolean outcome.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IThinappPackageContentDialogService
    {
        Task<bool> ShowAsync(Entitlement entitlement);
    }
}
