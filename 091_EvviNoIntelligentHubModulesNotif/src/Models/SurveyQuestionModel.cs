using System.Collections.Generic;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Models
{
    /// <summary>
    /// Contains Survey Question related properties.
    /// </summary>
    public class SurveyQuestionModel
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public SurveyQuestionType Type { get; set; }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        public List<SurveyOptionModel> Options { get; set; }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        public int MinValue { get; set; }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        public int MaxValue { get; set; }

        /// <summary>
        /// Gets or sets the minLength.
        /// </summary>
        public int MinLength { get; set; }

        /// <summary>
        /// Gets or sets the maxLength.
        /// </summary>
        public int MaxLength { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether its required.
        /// </summary>
        public bool IsRequired { get; set; }
    }
}
