/*
 * Compares an earlier and a new feature customization snapshot field by field. Each *Changed
 * property recomputes its comparison on every read, and TenantCustomizationChanged ORs them and
 * stops at the first difference. Null-conditional access lets either snapshot be null: two null
 * snapshots report no change, while a null side against a present one usually reports one.
 */
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    public class TenantCustomizationChangeStatus
    {
        /// <summary>
        /// Neither argument is validated, and either may be null.
        /// </summary>
        public TenantCustomizationChangeStatus(FeatureCustomizationResponse original, FeatureCustomizationResponse newtenantCustomization)
        {
            this.Original = original;
            this.NewTenantCustomization = newtenantCustomization;
        }

        public bool CustomTabLabelChanged
        {
            // Static string.Equals is ordinal and case-sensitive and treats two nulls as equal, so
            // "Apps" against "apps" counts as a change.
            get => !string.Equals(this.Original?.CustomTabLabel, this.NewTenantCustomization?.CustomTabLabel);
        }

        public bool CustomTabPositionChanged
        {
            // ?. turns the values into nullable ones; if this field is a non-nullable number and
            // Original is null, then null != 0 is true, so a missing old snapshot reports a
            // change.
            get => this.Original?.CustomTabPosition != this.NewTenantCustomization?.CustomTabPosition;
        }

        public bool CustomTabUrlChanged
        {
            get => !string.Equals(this.Original?.CustomTabUrl, this.NewTenantCustomization?.CustomTabUrl);
        }

        public bool ForYouFlagEnabledChanged
        {
            // With a bool flag, a null snapshot against false still reports a change, because null
            // != false.
            get => this.Original?.ForYouFlagEnabled != this.NewTenantCustomization?.ForYouFlagEnabled;
        }

        public bool HideCustomTabChanged
        {
            get => this.Original?.HideCustomTab != this.NewTenantCustomization?.HideCustomTab;
        }

        public bool HidePeopleTabChanged
        {
            get => this.Original?.HidePeopleTab != this.NewTenantCustomization?.HidePeopleTab;
        }

        public bool HubAppEnabledChanged
        {
            // Compares HubCatalogEnabled, despite the property's name.
            get => this.Original?.HubCatalogEnabled != this.NewTenantCustomization?.HubCatalogEnabled;
        }

        public bool NotificationsEnabledChanged
        {
            get => this.Original?.NotificationsEnabled != this.NewTenantCustomization?.NotificationsEnabled;
        }

        public bool FavoritesEnabledChanged
        {
            get => this.Original?.FavoritesEnabled != this.NewTenantCustomization?.FavoritesEnabled;
        }

        public bool PersonalBookmarksEnabledChanged
        {
            get => this.Original?.PersonalBookmarksEnabled != this.NewTenantCustomization?.PersonalBookmarksEnabled;
        }

        public bool SelfServiceEnabledChanged
        {
            get => this.Original?.SelfServiceEnabled != this.NewTenantCustomization?.SelfServiceEnabled;
        }

        /// <summary>
        /// Uses the same ordinal string comparison as the tab label and URL checks.
        /// </summary>
        public bool SelfServiceLableChanged
        {
            get => !string.Equals(this.Original?.SelfServiceLabel, this.NewTenantCustomization?.SelfServiceLabel);
        }

        public bool EncryptionKeyRecoveryEnabledChanged
        {
            get => this.Original?.EncryptionKeyRecoveryEnabled != this.NewTenantCustomization?.EncryptionKeyRecoveryEnabled;
        }

        public bool AppRatingsEnabledChanged
        {
            get => this.Original?.AppRatingEnabled != this.NewTenantCustomization?.AppRatingEnabled;
        }

        public bool RegisterDeviceEnabledChanged
        {
            get => this.Original?.RegisterDeviceEnabled != this.NewTenantCustomization?.RegisterDeviceEnabled;
        }

        public bool PushProfileEnabledChanged
        {
            get => this.Original?.PushProfileEnabled != this.NewTenantCustomization?.PushProfileEnabled;
        }

        /// <summary>
        /// Private setters: the constructor assigns both snapshots once, and every comparison reads
        /// them at the time it runs.
        /// </summary>
        public FeatureCustomizationResponse NewTenantCustomization
        {
            get;
            private set;
        }

        public FeatureCustomizationResponse Original
        {
            get;
            private set;
        }

        /// <summary>
        /// ORs all sixteen *Changed properties; a new one counts only once it is added to this
        /// chain, and the order only decides how many comparisons run before the first true.
        /// </summary>
        public bool TenantCustomizationChanged()
        {
            return this.HubAppEnabledChanged ||
                    this.CustomTabLabelChanged ||
                    this.CustomTabPositionChanged ||
                    this.CustomTabUrlChanged ||
                    this.HideCustomTabChanged ||
                    this.HidePeopleTabChanged ||
                    this.NotificationsEnabledChanged ||
                    this.ForYouFlagEnabledChanged ||
                    this.FavoritesEnabledChanged ||
                    this.PersonalBookmarksEnabledChanged ||
                    this.SelfServiceEnabledChanged ||
                    this.SelfServiceLableChanged ||
                    this.RegisterDeviceEnabledChanged ||
                    this.EncryptionKeyRecoveryEnabledChanged ||
                    this.PushProfileEnabledChanged ||
                    this.AppRatingsEnabledChanged;
        }
    }
}
