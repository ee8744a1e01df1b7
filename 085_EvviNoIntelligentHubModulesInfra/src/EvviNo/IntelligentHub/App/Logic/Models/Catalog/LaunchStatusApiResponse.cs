namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    /// <summary>
    /// Represents the response of the launch status API.
    /// </summary>
    public class LaunchStatusApiResponse
    {
        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        public string? Code { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string? Message { get; set; }
    }
}
