namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    using Microsoft.Toolkit.Mvvm.ComponentModel;

    /// <summary>
    /// MessageDialog data model.
    /// </summary>
    public class ContentMessageModel : ObservableObject
    {
        /// <summary>
        /// Holds the content to show.
        /// </summary>
        private string? content;

        /// <summary>
        /// Holds the button text for the primary button.
        /// </summary>
        private string? primaryButtonText;

        /// <summary>
        /// Holds the button text for the secondary button.
        /// </summary>
        private string? secondaryButtonText;

        /// <summary>
        /// Holds the Title.
        /// </summary>
        private string? title;

        /// <summary>
        /// Holds a value indicating whether the button is visible or not.
        /// </summary>
        private bool visibility = true;

        /// <summary>
        /// Holds the timeInSeconds.
        /// </summary>
        private int timeInSeconds;

        /// <summary>
        /// Gets or sets Content to show for the dialog.
        /// </summary>
        public string? Content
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
        /// Gets or sets text for the primary button.
        /// </summary>
        public string? PrimaryButtonText
        {
            get
            {
                return this.primaryButtonText;
            }

            set
            {
                this.SetProperty(ref this.primaryButtonText, value);
            }
        }

        /// <summary>
        /// Gets or sets text for the secondary button.
        /// </summary>
        public string? SecondaryButtonText
        {
            get
            {
                return this.secondaryButtonText;
            }

            set
            {
                this.SetProperty(ref this.secondaryButtonText, value);
            }
        }

        /// <summary>
        /// Gets or sets title for the Dialog.
        /// </summary>
        public string? Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.SetProperty(ref this.title, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether if the timer has to be shown or not.
        /// </summary>
        public bool ShowTimer { get; set; }

        /// <summary>
        /// Gets or sets TimeInSeconds for the dialog content.
        /// </summary>
        public int TimeInSeconds
        {
            get
            {
                return this.timeInSeconds;
            }

            set
            {
                this.SetProperty(ref this.timeInSeconds, value);
                // DynamicContent depends on TimeInSeconds, so its change is raised here too.
                // Otherwise a timer countdown would not refresh the bound text.
                this.OnPropertyChanged("DynamicContent");
            }
        }

        /// <summary>
        /// Gets the DynamicContent to show for the dialog with timer.
        /// </summary>
        public string? DynamicContent
        {
            get
            {
                // Example: Content "Restarting in" with ShowTimer set and 30 seconds shows
                // "Restarting in 30s". Changing ShowTimer raises no notification by itself.
                return this.ShowTimer ? $"{this.Content} {this.timeInSeconds}s" : this.Content;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the button is visible or not.
        /// </summary>
        public bool Visibility
        {
            get
            {
                return this.visibility;
            }

            set
            {
                this.SetProperty(ref this.visibility, value);
            }
        }

        /// <summary>
        /// Notify changes to all bindable properties.
        /// </summary>
        public void NotifyChanged()
        {
            // Raises change events without changing values, for bindings that must re-read after
            // ShowTimer or Content changed outside the notifying setters.
            this.OnPropertyChanged("DynamicContent");
            this.OnPropertyChanged("Title");
            this.OnPropertyChanged("PrimaryButtonText");
            this.OnPropertyChanged("SecondaryButtonText");
            this.OnPropertyChanged("Visibility");
        }
    }
}
