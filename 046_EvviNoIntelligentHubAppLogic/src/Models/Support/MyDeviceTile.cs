namespace EvviNo.IntelligentHub.App.Logic.Models.Support
{
    using System;
    using Microsoft.Toolkit.Mvvm.ComponentModel;

    /// <summary>
    /// My Device Tile.
    /// </summary>
    public class MyDeviceTile : ObservableObject
    {
        private string deviceUdid;
        private string deviceName;
        private string enrollmentStatus;
        private long lastSeenOn;
        private string complianceStatus;
        private bool isCurrentDevice;
        private bool isPreferredDevice;
        private string platform;
        private bool isSyncButtonEnabled;
        private bool hasPendingEula;

        /// <summary>
        /// Gets or sets the device UDID.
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
        /// Gets or sets the device name.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }

            set
            {
                this.SetProperty(ref this.deviceName, value);
            }
        }

        /// <summary>
        /// Gets or sets the device compliance status.
        /// </summary>
        public string ComplianceStatus
        {
            get
            {
                return this.complianceStatus;
            }

            set
            {
                this.SetProperty(ref this.complianceStatus, value);
            }
        }

        /// <summary>
        /// Gets or sets the device enrollment status.
        /// </summary>
        public string EnrollmentStatus
        {
            get
            {
                return this.enrollmentStatus;
            }

            set
            {
                this.SetProperty(ref this.enrollmentStatus, value);
            }
        }

        /// <summary>
        /// Gets or sets the last seen on time in milliseconds since the Unix epoch.
        /// </summary>
        public long LastSeenOnMilliseconds
        {
            get
            {
                return this.lastSeenOn;
            }

            set
            {
                // Negative values are stored as 0, so the formatted time falls back to the Unix
                // epoch rather than throwing.
                this.SetProperty(ref this.lastSeenOn, value > 0 ? value : 0);
            }
        }

        /// <summary>
        /// Gets the last seen on formatted date and time on device.
        /// </summary>
        public string LastSeenOnFormatted
        {
            get
            {
                // A value of 0 (unset or clamped) formats as the epoch, 1970-01-01 00:00 UTC,
                // shown in local time. Values beyond the DateTimeOffset range make
                // FromUnixTimeMilliseconds throw.
                DateTimeOffset dateAndTime = DateTimeOffset.FromUnixTimeMilliseconds(this.lastSeenOn);
            #pragma warning disable CA1305 // Specify IFormatProvider
                // Output depends on both the machine time zone and the current culture. This
                // getter raises no change notification when LastSeenOnMilliseconds changes.
                return dateAndTime.ToLocalTime().ToString("G");
            #pragma warning restore CA1305 // Specify IFormatProvider
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is the current device.
        /// </summary>
        public bool IsCurrentDevice
        {
            get
            {
                return this.isCurrentDevice;
            }

            set
            {
                this.SetProperty(ref this.isCurrentDevice, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is preferred device.
        /// </summary>
        public bool IsPreferredDevice
        {
            get
            {
                return this.isPreferredDevice;
            }

            set
            {
                this.SetProperty(ref this.isPreferredDevice, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sync button is enabled.
        /// </summary>
        public bool IsSyncButtonEnabled
        {
            get
            {
                return this.isSyncButtonEnabled;
            }

            set
            {
                this.SetProperty(ref this.isSyncButtonEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets the platform name.
        /// Returned by API as "Platform".
        /// </summary>
        public string Platform
        {
            get
            {
                return this.platform;
            }

            set
            {
                this.SetProperty(ref this.platform, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the device has a Pending EULA.
        /// </summary>
        public bool HasPendingEula
        {
            get
            {
                return this.hasPendingEula;
            }

            set
            {
                this.SetProperty(ref this.hasPendingEula, value);
            }
        }

        /// <summary>
        /// Gets the icon to be used against the device type.
        /// </summary>
        public string DevicePlatformIcon
        {
            get
            {
                string result;
                // Matching is exact and case-sensitive on the API platform string. "AppleOsX" and
                // "Apple" share one icon, and unknown or null platforms get the generic device
                // icon.
                switch (this.Platform)
                {
                    case "AppleOsX":
                        result = "ms-appx:///Assets/Icons/icon-apple-device.svg";
                        break;
                    case "Apple":
                        result = "ms-appx:///Assets/Icons/icon-apple-device.svg";
                        break;
                    case "Android":
                        result = "ms-appx:///Assets/Icons/icon-android-device.svg";
                        break;
                    case "WinRT":
                        result = "ms-appx:///Assets/Icons/icon-windows-device.svg";
                        break;
                    default:
                        result = "ms-appx:///Assets/Icons/icon-device.svg";
                        break;
                }

                return result;
            }
        }
    }
}
