namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using Microsoft.Toolkit.Mvvm.ComponentModel;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

    /// <summary>
    /// Navigation Menu View Model.
    /// </summary>
    public class NavigationMenuUiModel : ObservableObject
    {
        /// <summary>
        /// Only the fields below raise change notifications. LocalizationKey, Tag, MenuName, icon
        /// paths and IsPersonPicture are plain auto-properties, so changing them after binding does
        /// not refresh the UI.
        /// </summary>
        private string content;
        private bool isVisible;
        private bool isSelected;
        private int position;
        private int badgeCount;
        private bool showBadge;
        private string personPicture;

        /// <summary>
        /// Gets or sets a value indicating whether gets or sets visibility.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            // SetProperty raises PropertyChanged only when the value actually differs, so
            // assigning the same visibility again is a no-op for listeners.
            set
            {
                this.SetProperty(ref this.isVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets the Position.
        /// </summary>
        public int Position
        {
            get
            {
                return this.position;
            }

            // Position is an ordering value only. Nothing here enforces uniqueness, so two entries
            // with the same number have no defined relative order from this class.
            set
            {
                this.SetProperty(ref this.position, value);
            }
        }

        /// <summary>
        /// Gets or sets content.
        /// </summary>
        public string Content
        {
            get
            {
                return this.content;
            }

            set
            {
                this.SetProperty(ref this.content, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether gets or sets isSelected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.SetProperty(ref this.isSelected, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether gets or sets IsPersonPicture.
        /// </summary>
        public bool IsPersonPicture { get; set; }

        /// <summary>
        /// Gets or sets localization key.
        /// </summary>
        public string LocalizationKey { get; set; }

        /// <summary>
        /// Gets or sets tag.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets menuName.
        /// </summary>
        public MenuItems MenuName { get; set; }

        /// <summary>
        /// Gets or sets InActiveIconPath.
        /// </summary>
        public string InActiveIconPath { get; set; }

        /// <summary>
        /// Gets or sets ActiveIconPath.
        /// </summary>
        public string ActiveIconPath { get; set; }

        /// <summary>
        /// Gets or sets Person Picture.
        /// </summary>
        public string PersonPicture
        {
            get
            {
                return this.personPicture;
            }

            set
            {
                this.SetProperty(ref this.personPicture, value);
            }
        }

        /// <summary>
        /// Gets or sets Badge Count.
        /// </summary>
        public int BadgeCount
        {
            get
            {
                return this.badgeCount;
            }

            // BadgeCount and ShowBadge are independent, so a zero count does not hide the badge
            // unless ShowBadge is set false as well.
            set
            {
                this.SetProperty(ref this.badgeCount, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ShowBadge.
        /// </summary>
        public bool ShowBadge
        {
            get
            {
                return this.showBadge;
            }

            set
            {
                this.SetProperty(ref this.showBadge, value);
            }
        }
    }
}
