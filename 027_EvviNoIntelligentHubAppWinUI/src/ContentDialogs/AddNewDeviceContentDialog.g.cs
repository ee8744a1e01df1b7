#pragma warning disable 1591

using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Enums;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    public sealed partial class AddNewDeviceContentDialog : global::Microsoft.UI.Xaml.Controls.ContentDialog
    {
        public System.Threading.Tasks.Task<bool> Task => TaskCompletion.Task;

        private System.Threading.Tasks.TaskCompletionSource<bool> TaskCompletion { get; set; } = new System.Threading.Tasks.TaskCompletionSource<bool>();

        public AddNewDeviceContentDialog(MyDeviceTile newDeviceTile = null)
        {
            this.InitializeComponent();
            this.ViewModel = ViewModelResolver.AutowireViewModel<AddNewDeviceContentDialogViewModel>(this);
            Loaded += Root_Loaded;
            this.ViewModel.OnCloseDialog += OnCloseDialog;
        }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            //Load The Offered Types of OwnershipTypes async
            if(this.ViewModel != null)
                this.ViewModel.LoadAllowedOwnershipTypesDataAsync().ConfigureAwait(false);
        }

        public AddNewDeviceContentDialogViewModel ViewModel { get; set; }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radioButton)
            {
                if (radioButton.Tag is OwnershipTypes ownershipType)
                {
                    if (this.ViewModel != null)
                        ViewModel.SelectedOwnershipType = ownershipType;
                }
            }
        }

        private void RegisterDeviceInput_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null) return;

            if (textBox == RegisterDeviceEmailAddressTextBox)
            {
                var email = RegisterDeviceEmailAddressTextBox.Text;
                this.ViewModel.EmailAddressError = this.ViewModel.ValidateInput(email, "^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$", "EmailRegisterDeviceErrorText/Text");
            }
            else if (textBox == RegisterDevicePhoneNumberTextBox)
            {
                var phoneNumber = RegisterDevicePhoneNumberTextBox.Text;
                this.ViewModel.PhoneNumberError = this.ViewModel.ValidateInput(phoneNumber, "^\\+[0-9]{1,3}[0-9]{4,14}(?:x.+)?$", "TextMessageRegisterDeviceErrorText/Text");
            }
        }
        private void OnCloseDialog(object sender, EventArgs e)
        {
            this.ViewModel.UiDispatcher.SafeAction(() => 
            {
                Hide();
                TaskCompletion.TrySetResult(true);
            });
        }
    }
}

#pragma warning restore 1591
