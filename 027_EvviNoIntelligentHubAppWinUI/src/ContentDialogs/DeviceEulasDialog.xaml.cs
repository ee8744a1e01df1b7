/*
 * Shows a dialog that lists a device's EULAs and reports which one the user picked. The
 * constructor resolves a view model and passes it the device identity and the EULA collection.
 * Callers await Task, which completes with the EULA stored in a clicked button's Tag, or with null
 * when the close button is used.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    public sealed partial class DeviceEulasDialog : ContentDialog
    {
        private IDeviceEulasDialogViewModel ViewModel { get; }

        /// <summary>
        /// TrySetResult lets only the first click set the result; any later click is ignored
        /// instead of throwing.
        /// </summary>
        private TaskCompletionSource<EnrollmentEulaContent> TaskCompletion { get; } = new();

        public DeviceEulasDialog(string deviceUdid, string deviceFriendlyName, ObservableCollection<EnrollmentEulaContent> eulas)
        {
            this.InitializeComponent();
            this.ViewModel = ViewModelResolver.AutowireViewModel<IDeviceEulasDialogViewModel>(this);
            this.ViewModel.Initialize(deviceUdid, deviceFriendlyName, eulas);
        }

        public Task<EnrollmentEulaContent> Task => TaskCompletion.Task;

        private void EulaBox_Click(object sender, RoutedEventArgs e)
        {
            // If the sender is not a Button whose Tag holds an EnrollmentEulaContent, the task
            // stays pending and the dialog stays open.
            if (sender is Button b && b.Tag is EnrollmentEulaContent content)
            {
                TaskCompletion.TrySetResult(content);
                this.Hide();
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            TaskCompletion.TrySetResult(null);
            this.Hide();
        }
    }
}
