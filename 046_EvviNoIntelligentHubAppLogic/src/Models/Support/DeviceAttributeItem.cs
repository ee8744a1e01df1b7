namespace EvviNo.IntelligentHub.App.Logic.Models.Support
{
    using Microsoft.Toolkit.Mvvm.ComponentModel;

    /// <summary>
    /// Device Attribute Item.
    /// </summary>
    public class DeviceAttributeItem : ObservableObject
    {
        private string deviceAttributeKey;

        private string deviceAttributeValue;

        /// <summary>
        /// Gets or sets the Device Attribute Key.
        /// </summary>
        public string DeviceAttributeKey
        {
            get
            {
                return this.deviceAttributeKey;
            }

            set
            {
                this.SetProperty(ref this.deviceAttributeKey, value);
            }
        }

        /// <summary>
        /// Gets or sets the Device Attribute Value.
        /// </summary>
        public string DeviceAttributeValue
        {
            get
            {
                return this.deviceAttributeValue;
            }

            set
            {
                this.SetProperty(ref this.deviceAttributeValue, value);
            }
        }
    }
}
