using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Shows a single pending device EULA for the affected device.
    /// </summary>
    public interface IPendingDeviceEulaDialogService
    {
        /// <summary>
        /// Shows pending device eula dialog
        /// </summary>
        /// <param name="eulaContent">Device Eulas to display</param>
        /// <param name="affectedDevice">Affected device by the eula</param>
        /// <returns>Dialog result</returns>
        Task<ContentMessageDialogResult> ShowAsync(EnrollmentEulaContent eulaContent, MyDeviceTile affectedDevice);
    }
}
