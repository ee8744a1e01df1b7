/*
 * Holds one EULA's content and the device tile it belongs to for a dialog to bind to. Both setters
 * are private and run through the UI dispatcher, so SetEulaContent is the only way to fill them.
 */
using Windows.Foundation.Collections;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public class EnrollmentEulaDialogViewModel : ObservableObject, IEnrollmentEulaDialogViewModel
    {
        private readonly IUIDispatcher uiDispatcher;
        private EnrollmentEulaContent eulaContent;
        private MyDeviceTile currentDevice;
        public EnrollmentEulaDialogViewModel(IUIDispatcher uiDispatcher)
        {
            this.uiDispatcher = uiDispatcher;
        }

        public EnrollmentEulaContent EulaContent
        {
            get => this.eulaContent;
            private set => this.uiDispatcher.SafeAction(() => this.SetProperty(ref this.eulaContent, value));
        }

        public MyDeviceTile CurrentDevice
        {
            get => this.currentDevice;
            private set => this.uiDispatcher.SafeAction(() => this.SetProperty(ref this.currentDevice, value));
        }

        public void SetEulaContent(EnrollmentEulaContent content, MyDeviceTile currentDevice)
        {
            this.EulaContent = content;
            this.CurrentDevice = currentDevice;
        }
    }
}
