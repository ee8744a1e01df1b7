using Microsoft.Toolkit.Mvvm.ComponentModel;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

/// <summary>
/// View Model for Pending Device EULA Dialoag
/// </summary>
public class PendingDeviceEulaDialogViewModel : ObservableObject, IPendingDeviceEulaDialogViewModel
{
    private readonly IUIDispatcher uiDispatcher;
    private readonly IResourceLoader resourceLoader;

    private EnrollmentEulaContent eulaContent;
    private MyDeviceTile affectedDevice;

    /// <summary>
    /// Initializes a new instance of the <see cref="PendingDeviceEulaDialogViewModel"/> class.
    /// </summary>
    /// <param name="uiDispatcher">The UI Dispatcher</param>
    /// <param name="resourceLoader">The IResource loader</param>
    public PendingDeviceEulaDialogViewModel(IUIDispatcher uiDispatcher, IResourceLoader resourceLoader)
    {
        this.uiDispatcher = uiDispatcher;
        this.resourceLoader = resourceLoader;
    }

    /// <summary>
    /// Gets the Accept Button Text
    /// </summary>
    public string AcceptButtonText => resourceLoader.GetString("AcceptEula/Content");

    /// <summary>
    /// Gets the Decline Button Text
    /// </summary>
    public string DeclineButtonText => resourceLoader.GetString("Decline/Content");

    /// <summary>
    /// Gets the Eula Content
    /// </summary>
    public EnrollmentEulaContent EulaContent { get => eulaContent; private set => uiDispatcher.SafeAction(() => SetProperty(ref eulaContent, value)); }

    /// <summary>
    /// Gets the Affected Device
    /// </summary>
    public MyDeviceTile AffectedDevice { get => affectedDevice; private set => uiDispatcher.SafeAction(() => SetProperty(ref affectedDevice, value)); }

    /// <summary>
    /// Sets the Eula Content and the affected device
    /// </summary>
    public void SetEulaContent(EnrollmentEulaContent content, MyDeviceTile deviceTile)
    {
        EulaContent = content;
        // A non-blank friendly name in the content overrides the tile's name, so a fresh tile is
        // built that copies the other fields; the caller's tile is then left unchanged.
        if (content != null && !string.IsNullOrWhiteSpace(content.DeviceFriendlyName))
        {
            // Null-conditional copies let this branch work with a null deviceTile: the nullable
            // fields stay null and both flags fall back to false.
            AffectedDevice = new MyDeviceTile
            {
                DeviceUdid = deviceTile?.DeviceUdid,
                DeviceName = content.DeviceFriendlyName,
                EnrollmentStatus = deviceTile?.EnrollmentStatus,
                Platform = deviceTile?.Platform,
                IsPreferredDevice = deviceTile?.IsPreferredDevice ?? false,
                HasPendingEula = true,
                ComplianceStatus = deviceTile?.ComplianceStatus,
                IsCurrentDevice = deviceTile?.IsCurrentDevice ?? false
            };
        }
        else
        {
            // With no usable friendly name, the caller's own tile is flagged in place, so every
            // other holder of that instance sees HasPendingEula as true; a null tile simply clears
            // AffectedDevice.
            if (deviceTile != null)
            {
                deviceTile.HasPendingEula = true;
            }

            AffectedDevice = deviceTile;
        }
    }
}
