namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    /// <summary>
    /// A corporate device ownership option.
    /// </summary>
    public class CorporateOwnerships
    {
        /// <summary>
        /// Ownership code as sent to the server.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Display name of the option.
        /// </summary>
        public string Name { get; set; }
    }
}
