/*
 * Builds the list of device attributes shown in a dialog and handles its close and copy actions. A
 * caller passes a DeviceDetailAttributes object to SetData, which reads its public properties by
 * reflection and turns each into a key/value item for binding. Some properties are left out and
 * one name is changed. The copy command writes the chosen text to the system clipboard through the
 * UI dispatcher, and CloseDialog raises OnCloseDialog for the host to dismiss the dialog.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Windows.ApplicationModel.DataTransfer;
using System.Reflection;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.Logic.Models.Support;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public class DeviceAttributesContentDialogViewModel : ObservableObject, IDeviceAttributesContentDialogViewModel
    {
        public event EventHandler OnCloseDialog;
        private readonly ILogger<DeviceAttributesContentDialogViewModel> logger;
        private DeviceDetailAttributes deviceDetailAttributes;
        private ObservableCollection<DeviceAttributeItem> deviceAttributeItems;

        public IUIDispatcher UiDispatcher { get; }

        /// <summary>
        /// A new RelayCommand is created on each read of this property.
        /// </summary>
        public ICommand CloseCommand => new RelayCommand(CloseDialog);

        public RelayCommand<string> CopyToClipCommand { get; set; }

        public DeviceDetailAttributes DeviceDetailAttributes
        {
            get => deviceDetailAttributes;

            // The stored value changes through the dispatcher, and no change notification is
            // raised, so bindings on this property are not refreshed by the setter.
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    deviceDetailAttributes = value;
                });
            }

        }

        public ObservableCollection<DeviceAttributeItem> DeviceAttributeItems
        {
            get => deviceAttributeItems;

            set => SetProperty(ref deviceAttributeItems, value);
        }

        public DeviceAttributesContentDialogViewModel(
            ILogger<DeviceAttributesContentDialogViewModel> logger,
            IUIDispatcher uiDispatcher)
        {
            this.logger = logger;
            UiDispatcher = uiDispatcher;
            // The click is wrapped in UiDispatcher.SafeAction so the clipboard write goes through
            // the dispatcher rather than running directly on the thread that invoked the command.
            this.CopyToClipCommand = new RelayCommand<string>((string parameter) => UiDispatcher.SafeAction(() => this.CopyToClipCommandClick(parameter)));
        }

        private void CloseDialog()
        {
            OnCloseDialog?.Invoke(this, EventArgs.Empty);
            OnCloseDialog -= OnCloseDialog;
        }

        /// <summary>
        /// When deviceDetailInfo is null, only the stored attributes change and
        /// DeviceAttributeItems keeps its previous contents.
        /// </summary>
        public void SetData(DeviceDetailAttributes deviceDetailInfo)
        {
            this.DeviceDetailAttributes = deviceDetailInfo;

            if (deviceDetailInfo is not null)
            {
                // A fresh collection is assigned through SetProperty, so the view rebinds and
                // items from an earlier call do not remain.
                this.DeviceAttributeItems = new ObservableCollection<DeviceAttributeItem>();
                var properties = deviceDetailInfo.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (var property in properties)
                {
                    var propName = property.Name;
                    // A property whose value is null gives a null string here, and the empty check
                    // below drops it together with empty strings.
                    var propValue = property.GetValue(deviceDetailInfo)?.ToString();

                    if (propName == "serialNumber")
                    {
                        propName = "deviceSerialNumber";
                    }

                    // These three properties are never shown as items, whatever their values.
                    var removeProp = propName == nameof(DeviceDetailAttributes.IsDataEncrypted)
                        || propName == nameof(DeviceDetailAttributes.IsViewSecurityKeyEnabled)
                        || propName == nameof(DeviceDetailAttributes.DataEncryptionLabel);

                    if (!removeProp && !string.IsNullOrEmpty(propValue))
                    {
                        this.DeviceAttributeItems.Add(new DeviceAttributeItem()
                        {
                            DeviceAttributeKey = propName,
                            DeviceAttributeValue = propValue
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty text is not copied and only logs an error.
        /// </summary>
        private void CopyToClipCommandClick(string textToCopy)
        {
            if (!string.IsNullOrEmpty(textToCopy))
            {
                var dataPackage = new DataPackage();

                dataPackage.SetText(textToCopy);

                Clipboard.SetContent(dataPackage);
            }
            else
            {
                this.logger.LogError("Nothing to copy to the clip");
            }
        }
    }
}
