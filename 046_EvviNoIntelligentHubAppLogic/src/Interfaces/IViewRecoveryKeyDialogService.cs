/*
 * Declares a dialog that shows the recovery key for one device UDID.
 */
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IViewRecoveryKeyDialogService
    {
        Task<bool> ShowAsync(string deviceUdid);
    }
}
