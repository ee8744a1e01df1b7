using System.Collections.ObjectModel;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

/// <inheritdoc />
public interface IDeviceEulasDialogViewModel
{
    /// <summary>
    ///     Gets the device friendly name.
    /// </summary>
    string DeviceFriendlyName { get; }

    /// <summary>
    ///     Gets the device UDID.
    /// </summary>
    string DeviceUdid { get; }

    /// <summary>
    ///     Gets the list of EULAs for this device.
    /// </summary>
    ObservableCollection<EnrollmentEulaContent> Eulas { get; }

    /// <summary>
    ///     Initializes the ViewModel with device information and EULA data.
    /// </summary>
    /// <param name="deviceUdid">The device UDID.</param>
    /// <param name="deviceFriendlyName">The device friendly name.</param>
    /// <param name="eulas">The collection of EULAs for this device.</param>
    void Initialize(string deviceUdid, string deviceFriendlyName, ObservableCollection<EnrollmentEulaContent> eulas);
}
