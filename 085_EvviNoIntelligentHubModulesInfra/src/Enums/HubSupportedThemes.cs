namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Enumerator listing different themes supported by the app.
    /// </summary>
    public enum HubSupportedThemes
    {
        /// <summary>
        /// Light theme, enumerator value '0'.
        /// </summary>
        Light = 0,

        /// <summary>
        /// Dark theme, enumerator value '1'.
        /// </summary>
        Dark = 1
    }
}
