namespace EvviNo.IntelligentHub.App.Logic.Models.Support
{
    using Microsoft.Toolkit.Mvvm.ComponentModel;

    /// <summary>
    /// Device Profile Item.
    /// </summary>
    public class DeviceProfileItem : ObservableObject
    {
        private string profileId;
        private string profileName;
        private string profileDescription;
        private string profileInstallStatus;
        private string assignmentType;
        private int currentVersionValue;
        private int installedVersionValue;
        private bool isOptionalProfileActionEnabled;
        private bool isAutoProfileActionEnabled;
        private bool showProfileActionStatus;
        private string profileActionStatusMessage;
        private bool useDeleteApiMethod;
        /// <summary>
        /// Only the stored fields notify. ProfileActionLabel, IsAutoDeployedProfile and
        /// HasAdditionalRemoveButton are computed, and nothing raises PropertyChanged for them when
        /// their inputs change.
        /// </summary>
        private string localizedProfileStatusLabel;
        /// <summary>
        /// Gets or sets the profile Id.
        /// </summary>
        public string ProfileId
        {
            get
            {
                return this.profileId;
            }

            set
            {
                this.SetProperty(ref this.profileId, value);
            }
        }

        /// <summary>
        /// Gets or Sets the Profile Name.
        /// </summary>
        public string ProfileName
        {
            get
            {
                return this.profileName;
            }

            set
            {
                this.SetProperty(ref this.profileName, value);
            }
        }

        /// <summary>
        /// Gets or sets the profile Description.
        /// </summary>
        public string ProfileDescription
        {
            get
            {
                return this.profileDescription;
            }

            set
            {
                this.SetProperty(ref this.profileDescription, value);
            }
        }

        /// <summary>
        /// gets or sets the Localized Status Label.
        /// </summary>
        public string LocalizedProfileStatusLabel
        {
            get
            {
                return this.localizedProfileStatusLabel;
            }

            set
            {
                this.SetProperty(ref this.localizedProfileStatusLabel, value);
            }
        }

        /// <summary>
        /// Gets or sets the profile install status.
        /// </summary>
        public string ProfileInstallStatus
        {
            get
            {
                return this.profileInstallStatus;
            }

            set
            {
                this.SetProperty(ref this.profileInstallStatus, value);
            }
        }

        /// <summary>
        /// Gets or sets the assignment type.
        /// </summary>
        public string AssignmentType
        {
            get
            {
                return this.assignmentType;
            }

            set
            {
                this.SetProperty(ref this.assignmentType, value);
            }
        }

        /// <summary>
        /// Gets the profile action label.
        /// </summary>
        public string ProfileActionLabel
        {
            get
            {
                return this.GetProfileActionLabel();
            }
        }

        /// <summary>
        /// Gets or sets the current version value.
        /// </summary>
        public int CurrentVersionValue
        {
            get
            {
                return this.currentVersionValue;
            }

            set
            {
                this.SetProperty(ref this.currentVersionValue, value);
            }
        }

        /// <summary>
        /// Gets or sets the installed version value.
        /// </summary>
        public int InstalledVersionValue
        {
            get
            {
                return this.installedVersionValue;
            }

            set
            {
                this.SetProperty(ref this.installedVersionValue, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the profile is auto deployed.
        /// </summary>
        public bool IsAutoDeployedProfile
        {
            get
            {
                // Reads the backing field directly. The match is case-sensitive "AUTO".
                return this.assignmentType == "AUTO";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the optional profile action is enabled.
        /// </summary>
        public bool IsOptionalProfileActionEnabled
        {
            get
            {
                return this.isOptionalProfileActionEnabled;
            }

            set
            {
                this.SetProperty(ref this.isOptionalProfileActionEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the auto profile action is enabled.
        /// </summary>
        public bool IsAutoProfileActionEnabled
        {
            get
            {
                return this.isAutoProfileActionEnabled;
            }

            set
            {
                this.SetProperty(ref this.isAutoProfileActionEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the profile action status visible.
        /// </summary>
        public bool ShowProfileActionStatus
        {
            get
            {
                return this.showProfileActionStatus;
            }

            set
            {
                this.SetProperty(ref this.showProfileActionStatus, value);
            }
        }

        /// <summary>
        /// Gets or sets the profile action status message.
        /// </summary>
        public string ProfileActionStatusMessage
        {
            get
            {
                return this.profileActionStatusMessage;
            }

            set
            {
                this.SetProperty(ref this.profileActionStatusMessage, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the profile has additional remove button.
        /// </summary>
        public bool HasAdditionalRemoveButton
        {
            get
            {
                // True only for an installed auto profile whose installed version is behind the
                // current one, e.g. installed 2 and current 3. This is the same condition that
                // makes GetProfileActionLabel return Update.
                return this.AssignmentType == "AUTO" && this.ProfileInstallStatus == "CONFIRMED_INSTALL" && this.InstalledVersionValue < this.CurrentVersionValue;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to call Delete API .
        /// </summary>
        public bool UseDeleteApiMethod
        {
            get
            {
                return this.useDeleteApiMethod;
            }

            set
            {
                this.SetProperty(ref this.useDeleteApiMethod, value);
            }
        }

        /// <summary>
        /// Gets the profile action label.
        /// </summary>
        /// <returns>returns the profile install action.</returns>
        private string GetProfileActionLabel()
        {
            // Auto-assigned, confirmed installs are checked before the status switch, so they
            // never get Remove. They get Update when the installed version is behind and Reinstall
            // otherwise, including when the installed version is ahead.
            if (this.AssignmentType == "AUTO" && this.ProfileInstallStatus == "CONFIRMED_INSTALL")
            {
                if (this.InstalledVersionValue < this.CurrentVersionValue)
                {
                    return "ProfileActionLabel_Update";
                }
                else
                {
                    return "ProfileActionLabel_Reinstall";
                }
            }

            string returnValue;
            // For everything else, installed or pending-removal states map to Remove. Every other
            // value, including null and unrecognised statuses, maps to Install.
            switch (this.ProfileInstallStatus)
            {
                case "CONFIRMED_INSTALL":
                    returnValue = "ProfileActionLabel_Remove";
                    break;

                case "UNCONFIRMED_INSTALL":
                    returnValue = "ProfileActionLabel_Install";
                    break;

                case "PENDING_REMOVAL":
                    returnValue = "ProfileActionLabel_Remove";
                    break;

                case "PENDING_INSTALL":
                    returnValue = "ProfileActionLabel_Install";
                    break;

                case "UNCONFIRMED_REMOVAL":
                    returnValue = "ProfileActionLabel_Remove";
                    break;

                case "CONFIRMED_REMOVAL":
                    returnValue = "ProfileActionLabel_Install";
                    break;

                case "UNKNOWN":
                    returnValue = "ProfileActionLabel_Install";
                    break;

                default:
                    returnValue = "ProfileActionLabel_Install";
                    break;
            }

            return returnValue;
        }
    }
}
