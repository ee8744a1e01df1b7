using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.Hub.HubApi.Enrollment;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    /// <summary>
    ///  View Model for Multiple GroupId selection screen
    /// </summary>
    public class MultipleGroupIdSelectionPageViewModel : EnrollmentViewModelBase
    {
        #region Internal Fields
        internal string SelectedGroupIdValue;
        private ObservableCollection<string> groupIdCollection;
        #endregion Internal Fields


        /// <summary>
        /// Initialize a new instance of the <see cref="MultipleGroupIdSelectionPageViewModel"/> class.
        /// </summary>
        /// <param name="logger">Instance of <see cref="ILogger"/> to log entries.</param>
        /// <param name="uiDispatcher">UI thread dispatcher</param>
        /// <param name="hubMessageQueue">Instance of <see cref="IHubMessageQueue"/> for sending enrollment messages.</param>
        /// <param name="resourceLoader">Resource loader for getting string resources</param>
        /// <param name="wsEndpoints">Evvino Endpoints</param>
        /// <param name="brandingService">Branding service for getting the branding config for new enrollment</param>
        public MultipleGroupIdSelectionPageViewModel(
            ILogger<MultipleGroupIdSelectionPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            IHubMessageQueue hubMessageQueue,
            IResourceLoader resourceLoader,
            IWsEndpoints wsEndpoints,
            IBrandingService brandingService)
        : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            // Both services are checked at construction, because SetRequestData later uses them
            // without checking for null.
            Validator.ValidateObject(wsEndpoints, nameof(wsEndpoints));
            Validator.ValidateObject(brandingService, nameof(brandingService));
            WsEndpoints = wsEndpoints;
            BrandingService = brandingService;
            NextCommand = new RelayCommand(OnClickOfNext);
            CancelCommand = new RelayCommand(OnClickOfCancel);
        }

        #region Properties
        /// <summary>
        /// Gets Command for handling on Next click
        /// </summary>
        public RelayCommand NextCommand { get; }

        /// <summary>
        /// Gets Command for handling on Cancel Click
        /// </summary>
        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// Gets the value indicating whether the Next button should be enabled.
        /// </summary>
        public bool EnableNext
        {
            // Next stays disabled until a group id is chosen, whether by the user or by the host's
            // default.
            get { return !string.IsNullOrEmpty(SelectedGroupId); }
        }

        /// <summary>
        /// Gets or sets the groupId Collection
        /// </summary>
        public ObservableCollection<string> GroupIdCollection
        {
            get
            {
                return groupIdCollection;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref groupIdCollection, value);
                });
            }
        }

        /// <summary>
        /// Gets or sets the currently selected group id
        /// </summary>
        /// <remarks>
        /// Used for updating the UI
        /// </remarks>
        public string SelectedGroupId
        {
            get => SelectedGroupIdValue;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref SelectedGroupIdValue, value);
                    // EnableNext is computed from SelectedGroupId, so its change has to be raised
                    // along with it.
                    OnPropertyChanged(nameof(EnableNext));
                });
            }
        }

        private IWsEndpoints WsEndpoints { get; }

        private IBrandingService BrandingService { get; }
        #endregion Properties


        #region Functions
        /// <summary>
        ///   Reads up the host data sent to populate app properties.
        /// </summary>
        protected override void SetRequestData()
        {
            // Apply branding only if it has not been applied yet.
            if (!BrandingService.IsBrandingApplied && TryGetFieldValue(EnrollmentField.BrandingApiUrl, out string brandingApiUrlValue))
            {
                // The branding URL must be stored before the fetch starts, because the branding
                // service reads it from the endpoints.
                WsEndpoints.GreenBoxUrl = brandingApiUrlValue;
                // Branding is skipped once it has been applied, so a second request on this page
                // does not fetch it again.
                ApplyBranding();
            }

            if (TryGetSelectionValues(EnrollmentField.GroupId, out IEnumerable<string> selectionValues))
            {
                // The list is replaced as a whole, not cleared and refilled, so the view rebinds
                // once to the new collection.
                GroupIdCollection = new ObservableCollection<string>(selectionValues);
            }

            // The default is applied after the list is set, so the selection can match an entry in
            // the new list.
            if (TryGetSelectionDefaultValue(EnrollmentField.GroupId, out string groupId))
            {
                SelectedGroupId = groupId;
            }
        }

        /// <summary>
        /// Use the URL provided by the host to apply the branding configuration.
        /// </summary>
        private void ApplyBranding()
        {
            // The fetch runs in the background and is not awaited, so SetRequestData returns at
            // once; a failure in the fetch is never seen here.
            Task.Run(() =>
            {
                return BrandingService.GetBrandingAsync();
            });
        }

        /// <summary>
        /// Runs on click of cancel button
        /// </summary>
        private void OnClickOfCancel()
        {
            IsProgressRingVisible = true;
            EnrollmentResponse response = new EnrollmentResponse
            {
                Step = EnrollmentStep.MultipleGroupIdSelectionPage,
                Action = StepAction.Cancel
            };

            SendResponse(response);
        }

        /// <summary>
        /// Runs on click of next button
        /// </summary>
        private void OnClickOfNext()
        {
            IsProgressRingVisible = true;
            EnrollmentResponse response = new EnrollmentResponse
            {
                Step = EnrollmentStep.MultipleGroupIdSelectionPage,
                Action = StepAction.Ok
            };

            // The selected group id is sent as it stands; Next can only run once EnableNext is
            // true, so it is not empty here.
            response.DataField.Add(new EnrollmentDataField
            {
                Field = EnrollmentField.GroupId,
                FieldValue = SelectedGroupId
            });

            SendResponse(response);
        }
        #endregion Functions
    }
}
