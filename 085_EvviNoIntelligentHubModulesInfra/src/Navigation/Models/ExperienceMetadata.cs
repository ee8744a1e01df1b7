namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models
{
    /// <summary>
    /// Represents the Experience metadata.
    /// </summary>
    public class ExperienceMetadata
    {
        /// <summary>
        /// Gets or sets a value indicating whether the Experience is disruptive.
        /// </summary>
        public bool IsDisruptive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Experience can go back (i.e. navigate to the previous page).
        /// </summary>
        public bool CanGoBack { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show menu.
        /// </summary>
        public bool ShowMenu { get; set; }

        /// <summary>
        /// Gets or sets the ViewModelTypeName.
        /// </summary>
        public string ViewModelTypeName { get; set; }

        /// <summary>
        /// Gets or sets any other param as a pair value.
        /// </summary>
        public Dictionary<string, string> Kvps { get; set; } = new Dictionary<string, string>();
    }
}
