/*
 * Holds the bindable state of one catalog entitlement: its identity, display data, launch and
 * install flags, and derived answers about what the user may do with it. Most values are stored
 * through SetProperty, which raises PropertyChanged only when the new value differs; plain
 * auto-properties such as the URL fields raise nothing. The derived properties (CanInstall,
 * CanRequest, CanUninstall, IsPending, IsScheduled and others) are computed on each read from
 * Type, SubType, Status and a few flags. The Status setter re-announces the status-based values,
 * so status updates should go through it for bound views to refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    public class EntitlementTile : ObservableObject
    {
        private string _appId;

        private string _name;

        private string _iconUrl;

        private bool _isFavorite;

        /// <summary>
        /// Plain auto-properties like this one raise no change notification, so a view bound to
        /// them sees only the value present when it read.
        /// </summary>
        public string PackageFamilyName { get; set; }

        public string VersionHash { get; set; }

        public string AppId
        {
            get => _appId;

            set => SetProperty(ref _appId, value);
        }

        private bool _isLaunchInProgress;

        public bool IsLaunchInProgress
        {
            get => _isLaunchInProgress;

            set
            {
                if (_isLaunchInProgress != value)
                {
                    SetProperty(ref _isLaunchInProgress, value);
                }
            }
        }

        private bool _isBrowserLaunchInProgress;

        public bool IsBrowserLaunchInProgress
        {
            get => _isBrowserLaunchInProgress;

            set => SetProperty(ref _isBrowserLaunchInProgress, value);
        }

        private DateTimeOffset _installDate;

        public DateTimeOffset InstallDate
        {
            get => _installDate;

            set => SetProperty(ref _installDate, value);
        }
        private bool _isClientLaunchInProgress;

        public bool IsClientLaunchInProgress
        {
            get => _isClientLaunchInProgress;

            set => SetProperty(ref _isClientLaunchInProgress, value);
        }

        public string Name
        {
            get { return _name; }

            set
            {
                SetProperty(ref _name, value);
            }
        }

        public string IconUrl
        {
            get => _iconUrl;

            set => SetProperty(ref _iconUrl, value);
        }

        public bool IsFavorite
        {
            get => _isFavorite;

            set => SetProperty(ref _isFavorite, value);
        }

        /// <summary>
        /// Gates the MDM request flow: while true, CanInstall is always false, and CanRequest and
        /// IsPending can become true.
        /// </summary>
        private bool _isMdmApprovalRequired;

        public bool IsMdmApprovalRequired
        {
            get => _isMdmApprovalRequired;

            set => SetProperty(ref _isMdmApprovalRequired, value);
        }

        private string _justificationText;

        public string JustificationText
        {
            get => _justificationText;

            set => SetProperty(ref _justificationText, value);
        }

        /// <summary>
        /// Computed on each read: true only when the favorite feature constant is on and the tile
        /// is not a ThinApp package.
        /// </summary>
        public bool ShowFavoriteButton
        {
            get => FeatureConstants.FavoriteEnabled && !ThinappPackage;
        }

        private string _type;

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                SetProperty(ref _type, value);
            }
        }

        public string WorkflowType { get; set; }

        private string _version;

        public string Version
        {
            get => _version;

            set => SetProperty(ref _version, value);
        }

        private long _size;

        public long Size
        {
            get
            {
                return _size;
            }
            set
            {
                SetProperty(ref _size, value);
            }
        }

        private string _subType;

        public string SubType
        {
            get
            {
                return _subType;
            }
            set
            {
                SetProperty(ref _subType, value);
            }
        }

        private bool _thinApp;

        public bool ThinApp
        {
            get
            {
                return _thinApp;
            }
            set
            {
                SetProperty(ref _thinApp, value);
            }
        }

        private bool _thinappPackage;

        public bool ThinappPackage
        {
            get
            {
                return _thinappPackage;
            }
            set
            {
                SetProperty(ref _thinappPackage, value);
            }
        }

        private string _appsInPackageUrl;

        public string AppsInPackageUrl
        {
            get
            {
                return _appsInPackageUrl;
            }
            set
            {
                SetProperty(ref _appsInPackageUrl, value);
            }
        }

        private string _appDetailsUrl;

        public string AppDetailsUrl
        {
            get
            {
                return _appDetailsUrl;
            }
            set
            {
                SetProperty(ref _appDetailsUrl, value);
            }
        }

        /// <summary>
        /// Backing field for DownloadProgress, declared here but exposed further down.
        /// </summary>
        private int _downloadProgress;

        private string _installStatus;

        public string InstallStatus
        {
            get
            {
                return _installStatus;
            }
            set
            {
                SetProperty(ref _installStatus, value);
            }
        }

        private string _installMessage;

        public string InstallMessage
        {
            get
            {
                return _installMessage;
            }
            set
            {
                SetProperty(ref _installMessage, value);
            }
        }


        /// <summary>
        /// InstallUrl, UnInstallUrl and FavoriteUrl are stored strings that nothing in this class
        /// reads.
        /// </summary>
        public string InstallUrl { get; set; }

        public string UnInstallUrl { get; set; }

        public string FavoriteUrl { get; set; }

        /// <summary>
        /// Backing field for Status; it has no modifier, so it is private.
        /// </summary>
        ApplicationInstallStatus _status;

        private bool _isReorderHandlerVisible;

        public bool IsReorderHandlerVisible
        {
            get => _isReorderHandlerVisible;

            set => SetProperty(ref _isReorderHandlerVisible, value);
        }

        public ApplicationInstallStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                // The discard ignores whether the value changed, so the six notifications below
                // are raised on every set, even when Status is unchanged, and bound views re-read
                // each status-derived value.
                _ = SetProperty(ref _status, value);

                OnPropertyChanged(nameof(CanUninstall));
                OnPropertyChanged(nameof(IsPending));
                OnPropertyChanged(nameof(CanRequest));
                OnPropertyChanged(nameof(CanInstall));
                OnPropertyChanged(nameof(IsScheduled));
                OnPropertyChanged(nameof(CatalogScheduleStatusResourceKey));
            }
        }

        /// <summary>
        /// True exactly when IsReorderHandlerVisible is false, computed on each read.
        /// </summary>
        public bool IsAppLaunchEnabled
        {
            get { return !IsReorderHandlerVisible; }
        }

        public int DownloadProgress
        {
            get => _downloadProgress;

            set => SetProperty(ref _downloadProgress, value);
        }

        // Check the entitlement of tile is MDM native app and internal type.
        public bool IsMdmApp
        {
            get
            {
                return Type == "NATIVE" && SubType == "INTERNAL";
            }
        }

        /// <summary>
        /// Matches NATIVE entitlements whose SubType is WORKFLOWS; IsScript below returns this same
        /// value.
        /// </summary>
        public bool IsWorkflow
        {
            get => Type == "NATIVE" && SubType == "WORKFLOWS";
        }

        public bool IsScript
        {
            get => IsWorkflow;
        }

        // Check the entitlement of tile is native and not a thinapp.
        public bool IsMdmEntitlement
        {
            get
            {
                return Type == "NATIVE" && SubType != "THINAPP";
            }
        }

        public string LaunchUrl { get; set; }

        private bool _isApprovalRequired;

        public bool ApprovalRequired
        {
            get => _isApprovalRequired;

            set => SetProperty(ref _isApprovalRequired, value);
        }

        /// <summary>
        /// True only when approval is required and InstallStatus is one of the three listed codes.
        /// The list is built on each read, and a null or unlisted InstallStatus gives false.
        /// Example: ApprovalRequired true and InstallStatus "ACTIVATION_FAILED" gives true;
        /// ApprovalRequired false gives false whatever the status.
        /// </summary>
        public bool IsApprovalFlowRequired
        {
            get
            {
                return ApprovalRequired && new List<string> { "NOT_ACTIVATED", "ACTIVATION_FAILED", "ACTIVATION_IN_PROGRESS" }.Contains(InstallStatus);
            }
        }

        /// <summary>
        /// Matches WEB entitlements whose SubType is MDMWEB; like the other type checks, the string
        /// comparison is case-sensitive.
        /// </summary>
        public bool IsMdmWeblink
        {
            get
            {
                return Type == "WEB" && SubType == "MDMWEB";
            }
        }

        public string AppLaunchUrlsV2 { get; set; }

        public string HorizonMultiCloudAppLaunchUrls { get; set; }

        public string TitanAppLaunchUrls { get; set; }

        private string _defaultLaunchClient;

        /// <summary>
        /// A non-empty stored value wins. Otherwise the getter falls back to "BROWSER" when
        /// ClientTypeBrowser is true and to "NATIVE" in every other case; ClientTypeNative is not
        /// consulted. Example: never set and ClientTypeBrowser false gives "NATIVE", and setting ""
        /// also falls back.
        /// </summary>
        public string DefaultLaunchClient
        {
            get => !string.IsNullOrEmpty(_defaultLaunchClient) ? _defaultLaunchClient : (ClientTypeBrowser ? "BROWSER" : "NATIVE");
            set => SetProperty(ref _defaultLaunchClient, value);
        }

        private bool _clientTypeBrowser;

        public bool ClientTypeBrowser
        {
            get => _clientTypeBrowser;
            set => SetProperty(ref _clientTypeBrowser, value);
        }

        private bool _clientTypeNative;

        public bool ClientTypeNative
        {
            get => _clientTypeNative;
            set => SetProperty(ref _clientTypeNative, value);
        }
        private bool _isResetAllowed;

        public bool IsResetAllowed
        {
            get => _isResetAllowed;
            set => SetProperty(ref _isResetAllowed, value);
        }

        private bool _desiredStateManagement;

        public bool DesiredStateManagement
        {
            get => _desiredStateManagement;
            set => SetProperty(ref _desiredStateManagement, value);
        }
        private bool _isNativeLaunchable;

        public bool IsNativeLaunchable
        {
            get => _isNativeLaunchable;
            set => SetProperty(ref _isNativeLaunchable, value);
        }

        public string ResetDesktopUrl { get; set; }

        /// <summary>
        /// Both checks test whether SubType is in a collection from AppTypeResourceConstants,
        /// recomputed on each read.
        /// </summary>
        public bool IsHorizonApp => AppTypeResourceConstants.HorizonResources.Contains(SubType);
        public bool IsCitrixApp => AppTypeResourceConstants.CitrixResources.Contains(SubType);

        /// <summary>
        /// Uninstall is offered for Installed, Updated or Updating, but never while
        /// DesiredStateManagement is set.
        /// </summary>
        public bool CanUninstall
        {
            get
            {
                return !DesiredStateManagement &&
                    (Status == ApplicationInstallStatus.Installed ||
                    Status == ApplicationInstallStatus.Updated ||
                    Status == ApplicationInstallStatus.Updating);
            }
        }

        /// <summary>
        /// Uses the same three statuses as CanUninstall, limited to NATIVE INTERNAL entitlements
        /// and independent of DesiredStateManagement.
        /// </summary>
        public bool IsLaunchable
        {
            get
            {
                return Type == "NATIVE" &&
                       SubType == "INTERNAL" &&
                       (Status == ApplicationInstallStatus.Installed ||
                       Status == ApplicationInstallStatus.Updated ||
                       Status == ApplicationInstallStatus.Updating);
            }
        }

        public bool CanRequest
        {
            get
            {
                return CanRequestInternal();
            }
        }

        /// <summary>
        /// Install is offered for the seven listed not-installed, failed or scheduled statuses, and
        /// never while MDM approval is required; such tiles go through CanRequest, which can be
        /// true only in that case. Example: Status InstallFailed with IsMdmApprovalRequired false
        /// gives true.
        /// </summary>
        public bool CanInstall
        {
            get
            {
                return !IsMdmApprovalRequired &&
                    (Status == ApplicationInstallStatus.Removed ||
                    Status == ApplicationInstallStatus.Unknown ||
                    Status == ApplicationInstallStatus.NotInstalled ||
                    Status == ApplicationInstallStatus.InstallFailed ||
                    Status == ApplicationInstallStatus.DownloadScheduled ||
                    Status == ApplicationInstallStatus.InstallScheduled ||
                    Status == ApplicationInstallStatus.UpdateFailed);
            }
        }

        /// <summary>
        /// True for both scheduled statuses; CatalogScheduleStatusResourceKey below maps the same
        /// two statuses to a key.
        /// </summary>
        public bool IsScheduled
        {
            get
            {
                return Status == ApplicationInstallStatus.DownloadScheduled ||
                   Status == ApplicationInstallStatus.InstallScheduled;
            }
        }

        /// <summary>
        /// Returns the key for DownloadScheduled or InstallScheduled, and an empty string, never
        /// null, for any other status.
        /// </summary>
        public string CatalogScheduleStatusResourceKey
        {
            get
            {
                return Status == ApplicationInstallStatus.DownloadScheduled
                    ? "DownloadScheduled"
                    : Status == ApplicationInstallStatus.InstallScheduled
                    ? "InstallScheduled"
                    : string.Empty;
            }
        }

        public bool IsPending
        {
            get
            {
                return IsPendingInternal();
            }
        }

        /// <summary>
        /// Without an MDM approval requirement nothing can be requested. With one, a request is
        /// open unless the app is Installed or in one of the intermediate states. Example: required
        /// and NotInstalled gives true; required and Downloading or UpdateFailed gives false.
        /// </summary>
        private bool CanRequestInternal()
        {
            if(!IsMdmApprovalRequired)
            {
                return false;
            }

            return Status != ApplicationInstallStatus.Installed &&
                !IsIntermediateStates();

        }

        /// <summary>
        /// PendingApproval counts as pending outright. Otherwise pending means that no other action
        /// applies. CanInstall is always false once approval is required, and CanRequestInternal is
        /// false only for Installed or intermediate states. With intermediate states excluded, the
        /// one case left is Installed with DesiredStateManagement set, which blocks CanUninstall.
        /// Example: required, Installed and DesiredStateManagement true gives true; with
        /// DesiredStateManagement false it gives false.
        /// </summary>
        private bool IsPendingInternal()
        {
            if (!IsMdmApprovalRequired)
            {
                return false;
            }

            if (Status == ApplicationInstallStatus.PendingApproval)
            {
                return true;
            }

            return !CanRequestInternal() &&
                !CanUninstall &&
                !CanInstall &&
                !IsIntermediateStates();
        }

        /// <summary>
        /// The eight listed statuses, UpdateFailed among them; both CanRequestInternal and
        /// IsPendingInternal exclude them.
        /// </summary>
        private bool IsIntermediateStates()
        {
            return Status == ApplicationInstallStatus.PendingApproval ||
                    Status == ApplicationInstallStatus.Installing ||
                    Status == ApplicationInstallStatus.AwaitingPlanInstall ||
                    Status == ApplicationInstallStatus.Paused ||
                    Status == ApplicationInstallStatus.Downloading ||
                    Status == ApplicationInstallStatus.AwaitingPlanUpdate ||
                    Status == ApplicationInstallStatus.Updating ||
                    Status == ApplicationInstallStatus.UpdateFailed;
        }
    }
}
