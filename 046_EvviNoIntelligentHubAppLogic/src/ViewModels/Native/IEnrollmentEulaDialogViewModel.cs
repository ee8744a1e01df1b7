/*
 * Declares the contract for a EULA dialog view model that exposes EULA content and a current
 * device tile.
 */
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.App.Logic.Models.Support;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

/// <inheritdoc />
public interface IEnrollmentEulaDialogViewModel
{
    /// <summary>
    /// Gets EulaContent.
    /// </summary>
    EnrollmentEulaContent EulaContent { get; }

    /// <summary>
    /// Gets CurrentDevice.
    /// </summary>
    MyDeviceTile CurrentDevice { get; }

    /// <summary>
    /// Takes the EULA content and the device tile in one call; this interface does not say how
    /// either is stored or checked.
    /// </summary>
    void SetEulaContent(EnrollmentEulaContent content, MyDeviceTile currentDevice);
}
