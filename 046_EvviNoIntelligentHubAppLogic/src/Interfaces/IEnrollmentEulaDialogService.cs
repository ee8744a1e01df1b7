using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// interface for Enrollment Eula Dialog service.
    /// </summary>
    public interface IEnrollmentEulaDialogService
    {
        /// <summary>
        /// Shows the implemented Enrollment Eula Dialog service.
        /// </summary>
        /// <param name="eulaContent">Eula content to show in dialog</param>
        /// <param name="currentDevice">Current device representation</param>
        /// <returns>Dialog result</returns>
        Task<ContentMessageDialogResult> ShowEnrollmentEulaDialogAsync(EnrollmentEulaContent eulaContent, MyDeviceTile currentDevice);

        /// <summary>
        /// Shows enrollment eula error content dialog.
        /// </summary>
        /// <returns>Content Message dialog result</returns>
        Task<ContentMessageDialogResult> ShowEnrollmentEulaErrorDialogAsync();
    }
}
