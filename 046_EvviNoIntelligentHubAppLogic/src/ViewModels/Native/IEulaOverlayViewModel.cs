using System.Windows.Input;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

/// <summary>
/// Interface for EulaOverlayViewModel, which manages the behavior of the inline EULA overlay.
/// </summary>
public interface IEulaOverlayViewModel
{
    /// <summary>
    /// Gets a value indicating whether the EULA overlay is currently visible.
    /// </summary>
    bool IsVisible { get; }

    /// <summary>
    /// Gets the EULA content being displayed.
    /// </summary>
    EnrollmentEulaContent EulaContent { get; }

    /// <summary>
    /// Gets the device associated with this EULA.
    /// </summary>
    MyDeviceTile Device { get; }

    /// <summary>
    /// Gets the command to accept the EULA.
    /// </summary>
    ICommand AcceptCommand { get; }

    /// <summary>
    /// Gets the command to decline the EULA.
    /// </summary>
    ICommand DeclineCommand { get; }

    /// <summary>
    /// Event emitted when an EULA action (accept/decline) is completed.
    /// </summary>
    event EventHandler<EulaActionCompletedEventArgs> EulaActionCompleted;

    /// <summary>
    /// Shows the EULA overlay with the specified EULA content and device.
    /// </summary>
    /// <param name="content">The EULA content to display.</param>
    /// <param name="device">The device associated with this EULA.</param>
    /// <param name="eulaUuid">The UUID of the EULA.</param>
    /// <param name="deviceUdid">The UDID of the device.</param>
    void Show(EnrollmentEulaContent content, MyDeviceTile device, string eulaUuid, string deviceUdid);

    /// <summary>
    /// Hides the EULA overlay.
    /// </summary>
    void Hide();
}
