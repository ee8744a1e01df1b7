/*
 * Declares a dialog that shows one DeviceDetailAttributes object and returns a boolean outcome.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Support;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IDeviceAttributesDialogService
    {
        Task<bool> ShowAsync(DeviceDetailAttributes deviceDetailAttributes);
    }
}
