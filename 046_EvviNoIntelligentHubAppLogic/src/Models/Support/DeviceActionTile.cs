namespace EvviNo.IntelligentHub.App.Logic.Models.Support
{
    using Microsoft.Toolkit.Mvvm.ComponentModel;

    /// <summary>
    /// Device Action Tile.
    /// </summary>
    public class DeviceActionTile : ObservableObject
    {
        private string deviceName;
        private string iconUrl;
        private string actionName;
        private string localizedActionDescription;
        private string actionId;
        private string preText;
        private string postText;
        private string installStatus;
        private string actionType;
        private string installUrl;
        private bool isQuickActionProcessing;
        private string devicePlatform;

        /// <summary>
        /// Gets or sets the device Name.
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
        /// Gets or sets the icon Url.
        /// </summary>
        public string IconUrl
        {
            get
            {
                return this.iconUrl;
            }

            set
            {
                this.SetProperty(ref this.iconUrl, value);
            }
        }

        /// <summary>
        /// Gets or sets the action Name.
        /// </summary>
        public string ActionName
        {
            get
            {
                return this.actionName;
            }

            set
            {
                this.SetProperty(ref this.actionName, value);
            }
        }

        /// <summary>
        /// Gets the localized action.
        /// </summary>
        public string LocalizedActionTitleKey
        {
            get
            {
                // Builds a resource key by removing spaces from ActionName, e.g. "Lock Device"
                // gives "DeviceAction_LockDevice". This throws if ActionName is null. It does not
                // raise its own change notification when ActionName changes.
                return $"DeviceAction_{this.ActionName.Replace(" ", string.Empty)}";
            }
        }

        /// <summary>
        /// Gets or sets the localized action description.
        /// </summary>
        public string LocalizedActionDescription
        {
            get
            {
                return this.localizedActionDescription;
            }

            set
            {
                this.SetProperty(ref this.localizedActionDescription, value);
            }
        }

        /// <summary>
        /// Gets the Icon svg.
        /// </summary>
        public string IconSvg
        {
            get
            {
                string result;
                // Matching is exact and case-sensitive on the English action name. Any other name,
                // or null, falls to the generic quick-action icon.
                switch (this.ActionName)
                {
                    case "Clear Device Passcode":
                        result = "ms-appx:///Assets/Icons/icon-clear-passcode.svg";
                        break;
                    case "Change Device Passcode":
                        result = "ms-appx:///Assets/Icons/icon-change-passcode.svg";
                        break;
                    // Find Device maps to the make-noise icon, not a dedicated find icon.
                    case "Find Device":
                        result = "ms-appx:///Assets/Icons/icon-make-noise.svg";
                        break;
                    case "Lock Device":
                        result = "ms-appx:///Assets/Icons/icon-lock-device.svg";
                        break;
                    case "Delete Device":
                        result = "ms-appx:///Assets/Icons/icon-delete-device.svg";
                        break;
                    case "Enterprise Wipe":
                        result = "ms-appx:///Assets/Icons/icon-enterprise-wipe.svg";
                        break;
                    default:
                        result = "ms-appx:///Assets/Icons/icon-quick-action.svg";
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets or sets the action id.
        /// </summary>
        public string ActionId
        {
            get
            {
                return this.actionId;
            }

            set
            {
                this.SetProperty(ref this.actionId, value);
            }
        }

        /// <summary>
        /// Gets or sets the pretext.
        /// </summary>
        public string PreText
        {
            get
            {
                return this.preText;
            }

            set
            {
                this.SetProperty(ref this.preText, value);
            }
        }

        /// <summary>
        /// Gets or sets the posttext.
        /// </summary>
        public string PostText
        {
            get
            {
                return this.postText;
            }

            set
            {
                this.SetProperty(ref this.postText, value);
            }
        }

        /// <summary>
        /// Gets or sets the install status.
        /// </summary>
        public string InstallStatus
        {
            get
            {
                return this.installStatus;
            }

            set
            {
                this.SetProperty(ref this.installStatus, value);
            }
        }

        /// <summary>
        /// Gets or sets the action type.
        /// </summary>
        public string ActionType
        {
            get
            {
                return this.actionType;
            }

            set
            {
                this.SetProperty(ref this.actionType, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the action is quick.
        /// </summary>
        public bool IsQuickAction
        {
            // Comparison is case-sensitive, so only the exact string "quickAction" counts. Null
            // gives false. No change notification is raised when ActionType changes.
            get
            {
                return this.ActionType == "quickAction";
            }
        }

        /// <summary>
        /// Gets or sets the install URL.
        /// </summary>
        public string InstallUrl
        {
            get
            {
                return this.installUrl;
            }

            set
            {
                this.SetProperty(ref this.installUrl, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the quick action is in processing.
        /// </summary>
        public bool IsQuickActionProcessing
        {
            get
            {
                return this.isQuickActionProcessing;
            }

            set
            {
                this.SetProperty(ref this.isQuickActionProcessing, value);
            }
        }

        /// <summary>
        /// Gets or sets the device platform.
        /// </summary>
        public string DevicePlatform
        {
            get
            {
                return this.devicePlatform;
            }

            set
            {
                this.SetProperty(ref this.devicePlatform, value);
            }
        }
    }
}
