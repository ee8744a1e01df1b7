namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Models
{
    /// <summary>
    /// Contains survey option related properties.
    /// </summary>
    public class SurveyOptionModel
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value { get; set; }
    }
}
