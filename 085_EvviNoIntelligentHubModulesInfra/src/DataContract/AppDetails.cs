using Microsoft.Toolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// With DataContract applied, DataContractSerializer maps only DataMember-marked properties;
    /// HasError carries none, so it is never read from or written to the payload.
    /// </summary>
    [DataContract]
    public class AppDetails : ObservableObject
    {
        /// <summary>
        /// Only fields with a backing field raise PropertyChanged through SetProperty; the
        /// auto-properties below change silently, so bindings to them do not refresh after the
        /// first read.
        /// </summary>
        private string name;

        private string description;

        private string appId;

        private List<string> categories;

        private int currentUserAppRating;

        private AppRatingStats appRatingStats;

        private string supportEmail;

        private string supportPhone;

        private string creator;

        private bool hasError;

        private AppDetailsLinks links;

        /// <summary>
        /// Gets or sets the app name. 
        /// </summary>
        [DataMember( Name = "name" )]
        public string Name
        {
            get => name;
            // SetProperty skips the notification when the new value equals the current one.
            set => SetProperty(ref name, value);
        }

        /// <summary>
        /// Gets or sets the app type.
        /// </summary>
        [DataMember( Name = "type" )]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        [DataMember( Name = "size" )]
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        [DataMember( Name = "version" )]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [DataMember( Name = "description" )]
        public string Description
        {
            get => description;
            // Raises PropertyChanged so bound detail views update when the description is loaded
            // later.
            set => SetProperty(ref description, value);
        }

        /// <summary>
        /// Gets or sets the app is visible or not.
        /// </summary>
        [DataMember( Name = "visible" )]
        public bool Visible { get; set; }

        /// <summary>
        /// Gets or sets the apps id.
        /// </summary>
        [DataMember( Name = "appId" )]
        public string AppId
        {
            get => appId;
            // Setting the same id again raises no change notification.
            set => SetProperty(ref appId, value);
        }

        /// <summary>
        /// Gets or sets the app install status.
        /// </summary>
        /// <remarks>This can be either "NOT_INSTALLED", INSTALLED</remarks>
        [DataMember( Name = "installStatus" )]
        public string InstallStatus { get; set; }

        /// <summary>
        /// Gets or sets if the app is favorite or not.
        /// </summary>
        [DataMember( Name = "favorite" )]
        public bool Favorite { get; set; }

        /// <summary>
        /// Gets or sets the launch URL.
        /// </summary>
        [DataMember( Name = "launchUrl" )]
        public string LaunchUrl { get; set; }

        /// <summary>
        /// Gets or sets the mdm additional info.
        /// </summary>
        [DataMember( Name = "mdmAdditionalInfo" )]
        public Dictionary<string, object> MdmAdditionalInfo { get; set; }

        /// <summary>
        /// Gets or sets the beta status of the app.
        /// </summary>
        [DataMember( Name = "beta" )]
        public bool Beta { get; set; }

        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        [DataMember( Name = "price" )]
        public object Price { get; set; }

        /// <summary>
        /// Gets or sets the status of the applications' desired state management.
        /// </summary>
        [DataMember( Name = "desiredStateManagementEnabled" )]
        public bool DesiredStateManagementEnabled { get; set; }

        /// <summary>
        /// Gets or sets the per app password configuration.
        /// </summary>
        [DataMember( Name = "usePerAppPassword" )]
        public bool UsePerAppPassword { get; set; }

        /// <summary>
        /// Gets or sets the per app activation configuration.
        /// </summary>
        [DataMember( Name = "perDeviceActivationRequired" )]
        public bool PerDeviceActivationRequired { get; set; }

        /// <summary>
        /// Gets or sets the apps reset.
        /// </summary>
        [DataMember( Name = "resetAllowed" )]
        public bool ResetAllowed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if loads data failed during load from DB.
        /// </summary>
        [DataMember( Name = "loadFromDbFailed" )]
        public bool LoadFromDbFailed { get; set; }

        /// <summary>
        /// Gets or sets a value indicates an app's MDM (Mobile Device Management) state: Silently deployed or not.
        /// </summary>
        [DataMember( Name = "mdmManagedAutoDeployed" )]
        public bool MdmManagedAutoDeployed { get; set; }

        /// <summary>
        /// Gets or sets the app has one or more category
        /// </summary>  
        [DataMember( Name = "categories" )]
        public List<string> Categories
        {
            get => categories;
            // The comparison is by list reference, so adding to or removing from the current list
            // raises no notification; assign a new list to refresh bindings.
            set => SetProperty(ref categories, value);
        }

        /// <summary>
        /// Gets or sets the app approval required  or not.
        /// </summary>
        [DataMember( Name = "approvalRequired" )]
        public bool ApprovalRequired { get; set; }

        /// <summary>
        /// Gets or sets the app approval message
        /// </summary>
        [DataMember( Name = "approvalMessage" )]
        public string ApprovalMessage { get; set; }

        /// <summary>
        /// Gets or sets the management required or not.
        /// </summary>
        [DataMember( Name = "mgmtRequired" )]
        public bool MgmtRequired { get; set; }

        /// <summary>
        /// Gets or sets the app rating.
        /// </summary>
        [DataMember( Name = "rating" )]
        public int Rating { get; set; }

        /// <summary>
        /// Gets or sets the user's current app rating.
        /// </summary>
        [DataMember( Name = "currentUserAppRating" )]
        public int CurrentUserAppRating
        {
            get => currentUserAppRating;
            // Notifies so a rating control reflects the user's new rating at once. Zero is the
            // default when the payload has no value.
            set => SetProperty(ref currentUserAppRating, value);
        }

        /// <summary>
        /// Gets or sets the use lanvaren browser.
        /// </summary>
        [DataMember( Name = "useLanvarenBrowser" )]
        public bool UseLanvarenBrowser { get; set; }

        /// <summary>
        /// Gets or sets the app rating stats.
        /// </summary>
        [DataMember( Name = "appRatingStats" )]
        public AppRatingStats AppRatingStats
        {
            get => appRatingStats;
            // Replacing the stats object notifies, but changes inside the existing AppRatingStats
            // instance do not raise a notification from this class.
            set => SetProperty(ref appRatingStats, value);
        }

        /// <summary>
        /// Gets or sets the approval required for mdm app.
        /// </summary>
        [DataMember( Name = "approvalRequiredForMdmApp" )]
        public bool ApprovalRequiredForMdmApp { get; set; }

        /// <summary>
        /// Gets or sets the entitlements from cache or not.
        /// </summary>
        [DataMember( Name = "fromCache" )]
        public bool FromCache { get; set; }

        /// <summary>
        /// Gets or sets the application is a thinapp package.
        /// </summary>
        [DataMember( Name = "thinappPackage" )]
        public bool ThinappPackage { get; set; }

        /// <summary>
        /// Gets or sets if it is a thinapp.
        /// </summary>
        [DataMember( Name = "thinapp" )]
        public bool Thinapp { get; set; }

        /// <summary>
        /// Serialized under "justificationRequiredForApproval" and read alongside ApprovalRequired;
        /// false by default when the key is missing.
        /// </summary>
        [DataMember( Name = "justificationRequiredForApproval" )]
        public bool JustificationRequiredForApproval { get; set; }
        /// <summary>
        /// Gets or sets the support email.
        /// </summary>
        [DataMember( Name = "supportEmail" )]
        public string SupportEmail
        {
            get => supportEmail;
            // Null when the payload omits it, and views bound to it receive null rather than an
            // empty string.
            set => SetProperty(ref supportEmail, value);
        }

        /// <summary>
        /// Gets or sets the support phone.
        /// </summary>
        [DataMember( Name = "supportPhone" )]
        public string SupportPhone
        {
            get => supportPhone;
            // Null when the payload omits it, and views bound to it receive null rather than an
            // empty string.
            set => SetProperty(ref supportPhone, value);
        }

        /// <summary>
        /// Gets or sets the creator.
        /// </summary>
        [DataMember( Name = "creator" )]
        public string Creator
        {
            get => creator;
            // Null when the payload omits it, and views bound to it receive null rather than an
            // empty string.
            set => SetProperty(ref creator, value);
        }

        /// <summary>
        /// Gets or sets the error status if data fetching fails.
        /// </summary>
        public bool HasError
        {
            get => hasError;
            // Set locally rather than from the payload, since the property has no DataMember; it
            // notifies so an error state can be shown or cleared.
            set => SetProperty(ref hasError, value);
        }

        /// <summary>
        /// Gets or sets links.
        /// </summary>
        [DataMember( Name = "_links" )]
        public AppDetailsLinks Links
        {
            get => links;
            // Maps to the "_links" key; null when the payload has no links, so readers must check
            // before use.
            set => SetProperty(ref links, value);
        }
    }
}
