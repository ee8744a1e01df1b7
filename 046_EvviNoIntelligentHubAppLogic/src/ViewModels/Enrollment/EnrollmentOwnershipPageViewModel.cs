namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    using Microsoft.Toolkit.Mvvm.Input;
    using Microsoft.Extensions.Logging;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using EvviNo.Hub.Sdk.Validation;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
    using EvviNo.Hub.HubApi.Enrollment;
    using System.Linq;
    using System;

    /// <summary>
    /// View model for choosing device ownership (employee owned, or corporate dedicated or shared)
    /// and an optional asset number.
    /// </summary>
    public class EnrollmentOwnershipPageViewModel : EnrollmentViewModelBase
    {
        /// <summary>
        /// Codes 1, 2 and 3 are matched against the first character of each server option and sent
        /// back as the chosen ownership.
        /// </summary>
        private const int CorporateDedicated = 1;
        private const int CorporateShared = 3;
        private const int EmployeeOwned = 2;
        private ObservableCollection<CorporateOwnerships> deviceOwnershipOptions;
        internal bool PromptForDeviceOwnerShip;
        private bool promptForAssetNumber;
        private bool showEmployeeOwned;
        private bool showCorporateOwned;
        private bool isEmployeeOwned;
        private bool isCorporateOwned;
        private CorporateOwnerships selectedDeviceOwnership;
        private string assetNumber;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="logger"><See cref="ILogger"/></param>
        /// <param name="uiDispatcher"><see cref="IUIDispatcher"/></param>
        /// <param name="hubMessageQueue"><see cref="IHubMessageQueue"/></param>
        /// <param name="resourceLoader"><see cref="IResourceLoader"/></param>
        public EnrollmentOwnershipPageViewModel(ILogger<EnrollmentOwnershipPageViewModel> logger, IUIDispatcher uiDispatcher, IHubMessageQueue hubMessageQueue, IResourceLoader resourceLoader) : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
            this.ResourceLoader = resourceLoader;
            this.NextCommand = new RelayCommand(this.OnClickOfNext);
            this.CancelCommand = new RelayCommand(this.OnClickOfCancel);
        }

        /// <summary>
        /// Cancel Button Command
        /// </summary>
        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// Device ownership options, like employee owned, Dedicated, Shared etc as received from the server
        /// </summary>
        public ObservableCollection<CorporateOwnerships> DeviceOwnershipOptions
        {
            get
            {
                return this.deviceOwnershipOptions;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.deviceOwnershipOptions, value);
                });
            }
        }

        /// <summary>
        /// Accessible name built from the asset number label and the optional placeholder text,
        /// joined by a space.
        /// </summary>
        public string AssetNumberOptionalAccessbilityName => this.ResourceLoader.GetLocalizedString("AssetNumber/Text", null) + " " + this.ResourceLoader.GetLocalizedString("Optional/PlaceholderText", null);

        /// <summary>
        /// Boolean value of the selected option of device ownership (Employee Owned) 
        /// </summary>
        /// 
        public bool IsEmployeeOwned
        {
            get
            {
                return this.isEmployeeOwned;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.isEmployeeOwned, value);
                    this.OnPropertyChanged(nameof(EnableNext));
                });
            }
        }

        /// <summary>
        /// Boolean value of the selected option of device ownership (Corporate Owned) 
        /// </summary>
        public bool IsCorporateOwned
        {
            get
            {
                return this.isCorporateOwned;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.isCorporateOwned, value);
                    this.OnPropertyChanged(nameof(EnableNext));
                });
            }
        }

        /// <summary>
        /// To show or hide the employee owned option in the view
        /// </summary>
        public bool ShowEmployeeOwned
        {
            get
            {
                return this.showEmployeeOwned;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.showEmployeeOwned, value);
                });
            }
        }

        /// <summary>
        /// To show or hide the corporate owned option in the view
        /// </summary>
        public bool ShowCorporateOwned
        {
            get
            {
                return this.showCorporateOwned;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.showCorporateOwned, value);
                });
            }
        }

        /// <summary>
        /// If the device ownership step is there in case of self enrollment, based on this, we show the ownership options in the screen
        /// </summary>
        public bool PromptForDeviceOwnership
        {
            get => this.PromptForDeviceOwnerShip;
            set => this.UiDispatcher.SafeAction(() =>
            {
                this.SetProperty(ref this.PromptForDeviceOwnerShip, value);
                this.OnPropertyChanged(nameof(EnableNext));
            });
        }

        /// <summary>
        /// If the device has to show the asset number, used in case of device owned
        /// </summary>
        public bool PromptForAssetNumber
        {
            get => this.promptForAssetNumber;
            set => this.UiDispatcher.SafeAction(() =>
            {
                this.SetProperty(ref this.promptForAssetNumber, value);
                this.OnPropertyChanged(nameof(EnableNext));
            });
        }

        /// <summary>
        /// Based on wether the next button has to be enabled or not
        /// </summary>
        public bool EnableNext
        {
            get
            {
                // Next is enabled when ownership is not asked for, when employee owned is picked,
                // or when corporate owned is picked with a dropdown choice made.
                return !this.PromptForDeviceOwnerShip || (this.IsEmployeeOwned || (this.IsCorporateOwned && this.SelectedDeviceOwnership != null));
            }
        }

        /// <summary>
        /// Asset Number entered by the user, used in case of device owned
        /// </summary>
        public string AssetNumber
        {
            get => this.assetNumber;
            set => this.UiDispatcher.SafeAction(
                () =>
                {
                    this.SetProperty(ref this.assetNumber, value);
                });
        }

        /// <summary>
        /// Next Button Command
        /// </summary>
        public RelayCommand NextCommand { get; }

        /// <summary>
        /// Selected Device Ownership object, in case of corporate owned we will display the dropdown options, this object is for the selected option
        /// </summary>
        public CorporateOwnerships SelectedDeviceOwnership
        {
            get
            {
                return this.selectedDeviceOwnership;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.selectedDeviceOwnership, value);
                    this.OnPropertyChanged(nameof(EnableNext));
                });
            }
        }

        /// <summary>
        /// Resource Load Instance
        /// </summary>
        private IResourceLoader ResourceLoader { get; }

        /// <summary>
        /// Overrides <see cref="SetRequestData"/>.
        /// </summary>
        protected override void SetRequestData()
        {
            if (TryGetFieldValue(EnrollmentField.PromptForDevOwnership, out string promptForDO))
            {
                // A value that is not a valid bool turns the prompt off, the same as "false".
                this.PromptForDeviceOwnership = bool.TryParse(promptForDO, out bool successResult) && successResult;
            }
            if (TryGetFieldValue(EnrollmentField.PromptForAssetNumber, out string promptForAssetNumber))
            {
                this.PromptForAssetNumber = bool.TryParse(promptForAssetNumber, out bool successResult) && successResult;
            }
            // Options are only built when the ownership prompt is on, so when it is off the option
            // flags and list keep their earlier values.
            if (this.PromptForDeviceOwnership && TryGetSelectionValues(EnrollmentField.DeviceOwnership, out IEnumerable<string> deviceOwnershipOptions))
            {
                // The options must be built before the default is applied, because the default
                // choice is looked up in the option list.
                this.SetupOwnershipData(deviceOwnershipOptions);
                this.SetDefaultOwnershipData();
            }
        }

        /// <summary>
        /// Shows or hides the device ownership options, based on the server response.
        /// </summary>
        internal void SetupOwnershipData(IEnumerable<string> deviceOwnerships)
        {
            // All flags are reset first, so options from an earlier request do not remain visible.
            var options = new ObservableCollection<CorporateOwnerships>();
            this.IsEmployeeOwned = false;
            this.IsCorporateOwned = false;
            this.ShowEmployeeOwned = false;
            this.ShowCorporateOwned = false;
            foreach (string ownership in deviceOwnerships)
            {
                if (!string.IsNullOrEmpty(ownership))
                {
                    // Only the first character is read; for example "3-Shared" gives code 3 and
                    // "X1" is skipped, and values like "10" are also read as code 1.
                    if (int.TryParse(ownership.Substring(0, 1), out int ownershipCode))
                    {
                        switch (ownershipCode)
                        {
                            case EmployeeOwned:
                                // Employee owned only turns on its checkbox; it is not added to
                                // the corporate dropdown.
                                this.ShowEmployeeOwned = true;
                                break;
                            case CorporateShared:
                                options.Add(new() { Name = this.ResourceLoader.GetLocalizedString("Shared", "Shared"), Code = ownershipCode });
                                this.ShowCorporateOwned = true;
                                break;
                            case CorporateDedicated:
                                options.Add(new() { Name = this.ResourceLoader.GetLocalizedString("Dedicated", "Dedicated"), Code = ownershipCode });
                                this.ShowCorporateOwned = true;
                                break;
                        }
                    }
                }
            }

            // The list is replaced as a whole, not cleared and refilled, so the view gets one
            // change notification.
            this.DeviceOwnershipOptions = options;
        }

        /// <summary>
        /// Sets the default selected option from the list of available options received from the server, based upon server response, these fields may vary
        /// </summary>
        internal void SetDefaultOwnershipData()
        {
            // A missing, empty or non-numeric default leaves nothing selected, so Next stays
            // disabled until the user picks an option.
            if (this.TryGetSelectionDefaultValue(EnrollmentField.DeviceOwnership, out string defaultValue) && !string.IsNullOrEmpty(defaultValue) && int.TryParse(defaultValue.Substring(0, 1), out int defaultValueResult))
            {
                switch (defaultValueResult)
                {
                    case EmployeeOwned:
                        this.IsEmployeeOwned = true;
                        break;
                    case CorporateDedicated:
                    case CorporateShared:
                        this.IsCorporateOwned = true;
                        // If the default code is not in the built options, the selection stays
                        // null and Next remains disabled.
                        this.SelectedDeviceOwnership = this.DeviceOwnershipOptions?.FirstOrDefault(x => x.Code == defaultValueResult);
                        break;
                }
            }
        }

        /// <summary>
        /// gets the corrsponding device ownership value as string thats to be sent as a response to the server
        /// </summary>
        /// <returns></returns>
        internal string GetDeviceOwnership()
        {
            // Employee owned wins when both flags are set.
            if (this.IsEmployeeOwned)
            {
                return Convert.ToString(EmployeeOwned);
            }
            else if (this.IsCorporateOwned)
            {
                // A corporate choice with no dropdown selection converts a null code to an empty
                // string, so no ownership field is sent.
                return Convert.ToString(this.SelectedDeviceOwnership?.Code);
            }
            return string.Empty;
        }

        /// <summary>
        /// On Click of Cancel
        /// </summary>
        private void OnClickOfCancel()
        {
            this.IsProgressRingVisible = true;
            EnrollmentResponse enrollmentResponse = new()
            {
                Step = EnrollmentStep.StepDeviceOwnershipPrompt,
                Action = StepAction.Cancel
            };
            this.SendResponse(enrollmentResponse);
        }

        /// <summary>
        /// On Click of Next
        /// </summary>
        private void OnClickOfNext()
        {
            this.IsProgressRingVisible = true;
            EnrollmentResponse enrollmentResponse = new()
            {
                Step = EnrollmentStep.StepDeviceOwnershipPrompt,
                Action = StepAction.Next
            };
            string? deviceOwnership = this.GetDeviceOwnership();
            if (!string.IsNullOrEmpty(deviceOwnership))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.DeviceOwnership,
                    FieldValue = deviceOwnership
                });
            }
            // The asset number is sent whenever it is not empty, even if the asset number prompt
            // is off.
            if (!string.IsNullOrEmpty(this.AssetNumber))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.AssetNumber,
                    FieldValue = this.AssetNumber
                });
            }
            this.SendResponse(enrollmentResponse);
        }
    }
}
