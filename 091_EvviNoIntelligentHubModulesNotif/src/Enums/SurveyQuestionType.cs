namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums
{
    /// <summary>
    /// List of supported question types
    /// </summary>
    public enum SurveyQuestionType
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown,

        /// <summary>
        /// Radio type
        /// </summary>
        Radio,

        /// <summary>
        /// Checkbox type
        /// </summary>
        Checkbox,

        /// <summary>
        /// Text type
        /// </summary>
        Text,

        /// <summary>
        /// Rating type
        /// </summary>
        Rating
    }
}
