namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
    /// <summary>
    /// Carries the generated SyncML payload back from IHubPayloadGenerator.
    /// </summary>
    public partial class ApplicationResponse
    {
        /// <summary>
        /// Gets or sets SyncML payload
        /// </summary>
        public string Payload { get; set; }
    }
}
