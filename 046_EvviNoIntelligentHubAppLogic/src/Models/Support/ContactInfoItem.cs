namespace EvviNo.IntelligentHub.App.Logic.Models.Support
{
    /// <summary>
    /// Contact Info Item.
    /// </summary>
    public class ContactInfoItem
    {
        /// <summary>
        /// Gets or sets the contact Info icon.
        /// </summary>
        public string ContactInfoIcon { get; set; }

        /// <summary>
        /// Gets or sets the contact Info key.
        /// </summary>
        public string ContactInfoKey { get; set; }

        /// <summary>
        /// Gets or sets the contact Info value.
        /// </summary>
        public string ContactInfoValue { get; set; }
    }
}
