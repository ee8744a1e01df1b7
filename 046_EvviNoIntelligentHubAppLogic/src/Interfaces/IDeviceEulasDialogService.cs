/*
 * Declares a dialog that lists a device's enrollment agreements and returns one
 * EnrollmentEulaContent as its result.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// The device UDID and friendly name are passed as separate arguments next to the list.
    /// </summary>
    public interface IDeviceEulasDialogService
    {
        /// <summary>
        /// Show DeviceEulasDialog.
        /// </summary>
        /// <param name="eulas">Eula list</param>
        Task<EnrollmentEulaContent> ShowAsync(string deviceUdid, string deviceFriendlyName, ObservableCollection<EnrollmentEulaContent> eulas);
    }
}
