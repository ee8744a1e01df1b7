namespace VELVEREN.Win32.NativeEnrollment.Helper
{
    using VELVEREN.Win32.ProjectResources;

    /// <summary>
    /// Class used to set next and cancel button details.
    /// </summary>
    public class ButtonDisplayDetails
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonDisplayDetails"/> class.
        /// </summary>
        /// <param name="globalizationResource">Global resource object.</param>
        public ButtonDisplayDetails(GlobalizationResource globalizationResource)
        {
            // Button labels come from the localized resources, so they follow the UI language.
            CancelText = globalizationResource.GetString("CancelBtnText");
            NextText = globalizationResource.GetString("NextBtnText");
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable or disable cancel button.
        /// </summary>
        public bool CancelEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets a visibility value of cancel button.
        /// </summary>
        public bool CancelVisible { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether to enable or disable next button.
        /// </summary>
        public bool NextEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets a visibility value of next button.
        /// </summary>
        public bool NextVisible { get; set; } = true;

        /// <summary>
        /// Gets or sets the cancel button text.
        /// </summary>
        public string? CancelText { get; set; }

        /// <summary>
        /// Gets or sets the next button text.
        /// </summary>
        public string? NextText { get; set; }
    }
}
