namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Describes the Common responses returned by Auth
    /// </summary>
    public enum AuthenticationProvider
    {
        /// <summary>
        /// Auth Response where the Authentication Provider is VidmWorkspace.
        /// </summary>
        Vidm = 0,

        /// <summary>
        /// Auth Response where the Authentication Provider is MDM.
        /// </summary>
        Mdm = 1,
    }
}
