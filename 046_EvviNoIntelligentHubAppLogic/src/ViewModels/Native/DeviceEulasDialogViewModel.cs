/*
 * Holds a device's UDID, friendly name and list of EULA contents for a dialog to bind to.
 * Initialize sets all three in one call, and each setter runs SetProperty inside the UI
 * dispatcher's SafeAction so bound views get change notifications.
 */
using System.Collections.ObjectModel;
using Windows.Foundation.Collections;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public class DeviceEulasDialogViewModel : ObservableObject, IDeviceEulasDialogViewModel
    {
        private readonly IUIDispatcher uiDispatcher;
        private string deviceFriendlyName;
        private string deviceUdid;
        private ObservableCollection<EnrollmentEulaContent> eulas;
        public DeviceEulasDialogViewModel(IUIDispatcher uiDispatcher)
        {
            this.uiDispatcher = uiDispatcher;
        }

        public string DeviceFriendlyName
        {
            get => this.deviceFriendlyName;
            set => this.uiDispatcher.SafeAction(() => this.SetProperty(ref this.deviceFriendlyName, value));
        }

        public string DeviceUdid
        {
            get => this.deviceUdid;
            set => this.uiDispatcher.SafeAction(() => this.SetProperty(ref this.deviceUdid, value));
        }

        public ObservableCollection<EnrollmentEulaContent> Eulas
        {
            get => this.eulas;
            set => this.uiDispatcher.SafeAction(() => this.SetProperty(ref this.eulas, value));
        }
        /// <summary>
        /// The collection is stored as given, not copied, so later changes by the caller reach the
        /// bound view.
        /// </summary>
        public void Initialize(string deviceUdid, string deviceFriendlyName, ObservableCollection<EnrollmentEulaContent> eulas)
        {
            this.DeviceUdid = deviceUdid;
            this.DeviceFriendlyName = deviceFriendlyName;
            this.Eulas = eulas;
        }
    }
}
