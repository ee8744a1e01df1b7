/*
 * Declares a single asynchronous dialog call for adding a device, which returns a boolean outcome.
 */
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IAddNewDeviceDialogService
    {
        Task<bool> ShowAsync();
    }
}
