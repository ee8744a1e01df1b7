using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Models
{
    /// <summary>
    /// Contains User input related properties.
    /// </summary>
    public class UserInput
    {
        /// <summary>
        /// Gets or sets the user input id.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string UserInputId { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        [JsonProperty(PropertyName = "format")]
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets the minimum length.
        /// </summary>
        [JsonProperty(PropertyName = "min_length")]
        public int Minlength { get; set; }

        /// <summary>
        /// Gets or sets the maximum length.
        /// </summary>
        [JsonProperty(PropertyName = "max_length")]
        public int MaxLength { get; set; }

        /// <summary>
        /// Gets or sets the order options.
        /// </summary>
        [JsonProperty(PropertyName = "ordered_options")]
        public IList<Dictionary<string, string>> OrderedOptions { get; set; }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        [JsonProperty(PropertyName = "min_value")]
        public int MinValue { get; set; }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        [JsonProperty(PropertyName = "max_value")]
        public int MaxValue { get; set; }
    }
}
