using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Support;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Interface for Device Action Confirmation service.
    /// </summary>
    public interface IDeviceActionConfirmationDialogService
    {
        /// <summary>
        /// Shows the implemented Device Action Confirmation Dialog service.
        /// </summary>
         Task<bool> ShowAsync(DeviceActionTile deviceActionTile = default);
    }
}
