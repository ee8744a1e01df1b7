namespace EvviNo.IntelligentHub.App.Logic.Models.Support
{
    using System;
    using Microsoft.Toolkit.Mvvm.ComponentModel;

    /// <summary>
    /// Device Detail Attributes.
    /// </summary>
    public class DeviceDetailAttributes : ObservableObject
    {
        private string friendlyName;

        private string deviceSerialNumber;

        private string deviceType;

        private string osVersion;

        private string ownership;

        private string deviceUdid;

        private string imei;

        private string wifiMacAddress;

        private DateTime? enrollmentDate;

        private bool isDataEncrypted;

        private string dataEncryptionLabel;

        private bool isViewSecurityKeyEnabled;

        /// <summary>
        /// Gets or sets the Friendly name of the device.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return this.friendlyName;
            }

            set
            {
                this.SetProperty(ref this.friendlyName, value);
            }
        }

        /// <summary>
        /// Gets or sets the serial number of the device.
        /// </summary>
        public string DeviceSerialNumber
        {
            get
            {
                return this.deviceSerialNumber;
            }

            set
            {
                this.SetProperty(ref this.deviceSerialNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the device type.
        /// </summary>
        public string DeviceType
        {
            get
            {
                return this.deviceType;
            }

            set
            {
                this.SetProperty(ref this.deviceType, value);
            }
        }

        /// <summary>
        /// Gets or sets the os version.
        /// </summary>
        public string OsVersion
        {
            get
            {
                return this.osVersion;
            }

            set
            {
                this.SetProperty(ref this.osVersion, value);
            }
        }

        /// <summary>
        /// Gets or sets the ownership type.
        /// </summary>
        public string Ownership
        {
            get
            {
                return this.ownership;
            }

            set
            {
                this.SetProperty(ref this.ownership, value);
            }
        }

        /// <summary>
        /// Gets or sets the device udid.
        /// </summary>
        public string DeviceUdid
        {
            get
            {
                return this.deviceUdid;
            }

            set
            {
                this.SetProperty(ref this.deviceUdid, value);
            }
        }

        /// <summary>
        /// Gets or sets the imei.
        /// </summary>
        public string Imei
        {
            get
            {
                return this.imei;
            }

            set
            {
                this.SetProperty(ref this.imei, value);
            }
        }

        /// <summary>
        /// Gets or sets the WiFi mac address.
        /// </summary>
        public string WifiMacAddress
        {
            get
            {
                return this.wifiMacAddress;
            }

            set
            {
                this.SetProperty(ref this.wifiMacAddress, value);
            }
        }

        /// <summary>
        /// Gets or sets the enrollment date.
        /// </summary>
        public string EnrollmentDate
        {
            // The date is kept as a nullable DateTime and exposed as text. Empty string means
            // there was no date or it failed to parse.
            get
            {
                if (!this.enrollmentDate.HasValue)
                {
                    return string.Empty;
                }

                // "G" uses the current culture, e.g. 3/5/2021 2:07:09 PM under en-US. The text
                // differs across cultures.
                return this.enrollmentDate.Value.ToString("G");
            }

            set
            {
                // Parsing uses the current culture, so an ambiguous value such as "03/05/2021" can
                // be read differently on different machines. Unparseable or null input clears the
                // stored date instead of throwing.
                if (DateTime.TryParse(value, out DateTime dt))
                {
                    this.SetProperty(ref this.enrollmentDate, dt);
                }
                else
                {
                    this.SetProperty(ref this.enrollmentDate, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether data encryption is enabled.
        /// </summary>
        public bool IsDataEncrypted
        {
            get
            {
                return this.isDataEncrypted;
            }

            set
            {
                this.SetProperty(ref this.isDataEncrypted, value);
            }
        }

        /// <summary>
        /// Gets or sets the data encryption label.
        /// </summary>
        public string DataEncryptionLabel
        {
            get
            {
                return this.dataEncryptionLabel;
            }

            set
            {
                this.SetProperty(ref this.dataEncryptionLabel, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether viewing the security key is enabled.
        /// </summary>
        public bool IsViewSecurityKeyEnabled
        {
            get
            {
                return this.isViewSecurityKeyEnabled;
            }

            set
            {
                this.SetProperty(ref this.isViewSecurityKeyEnabled, value);
            }
        }
    }
}
