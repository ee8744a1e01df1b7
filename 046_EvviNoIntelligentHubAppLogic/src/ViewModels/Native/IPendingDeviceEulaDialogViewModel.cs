using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.App.Logic.Models.Support;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

/// <inheritdoc />
public interface IPendingDeviceEulaDialogViewModel
{
    /// <summary>
    /// Gets EulaContent.
    /// </summary>
    EnrollmentEulaContent EulaContent { get; }

    /// <summary>
    /// Gets AcceptButtonText.
    /// </summary>
    string AcceptButtonText { get; }

    /// <summary>
    /// Gets DeclineButtonText.
    /// </summary>
    string DeclineButtonText { get; }

    /// <summary>
    /// Gets AffectedDevice.
    /// </summary>
    MyDeviceTile AffectedDevice { get; }

    /// <summary>
    /// Sets the EULA shown and the device it affects. EulaContent and AffectedDevice return these
    /// values, and the accept and decline button texts belong to the same dialog.
    /// </summary>
    void SetEulaContent(EnrollmentEulaContent content, MyDeviceTile deviceTile);
}
