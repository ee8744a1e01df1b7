/*
 * Declares a password dialog for launching an entitlement through the named launch client, which
 * returns a boolean.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface ILaunchPasswordContentDialogService
    {
        Task<bool> ShowAsync(Entitlement entitlement, string launchClient);
    }
}
