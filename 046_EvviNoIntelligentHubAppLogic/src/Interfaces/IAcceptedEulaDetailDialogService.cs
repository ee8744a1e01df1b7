using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces;

/// <summary>
/// Shows the content of an EULA already accepted for a device.
/// </summary>
public interface IAcceptedEulaDetailDialogService
{
    /// <summary>
    /// Display accepted eula content dialog.
    /// </summary>
    Task ShowAsync(EnrollmentEulaContent eulaContent, string deviceFriendlyName);
}
