namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Defines the final status of a network access check.
    /// </summary>
    public enum NetworkAccessStatus
    {
        /// <summary>
        /// Unable to determine or no intranet access.
        /// </summary>
        None,

        /// <summary>
        /// VIP/GreenBox access.
        /// </summary>
        LocalAccess,

        /// <summary>
        /// Public network access.
        /// </summary>
        ConstrainedInternetAccess,

        /// <summary>
        /// Full internet access.
        /// </summary>
        InternetAccess
    }
}
