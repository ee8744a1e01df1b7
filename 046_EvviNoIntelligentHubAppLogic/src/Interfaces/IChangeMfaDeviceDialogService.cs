/*
 * Declares a dialog that takes the user's MFA devices and returns a boolean outcome.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IChangeMfaDeviceDialogService
    {
        Task<bool> ShowAsync(IEnumerable<MyMfaDevice> myMfaDevices);
    }
}
