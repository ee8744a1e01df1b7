namespace EvviNo.Hub.Sdk.GreenBox.Enums
{
    /// <summary>
    /// Enumerated Authentication Provider types
    /// </summary>
    public enum AuthenticationProvider
    {
        /// <summary>
        /// The EvteTo Identity Manager
        /// </summary>
        Vidm,

        /// <summary>
        /// The MDM authentication serviceside provider
        /// </summary>
        Mdm
    }
}
