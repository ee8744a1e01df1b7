namespace EvviNo.Hub.Sdk.Enums
{
    /// <summary>
    /// The Authentication Source representing where authentication occurred.
    /// </summary>
    public enum AuthenticationSource
    {
        /// <summary>
        ///     The Unknown Authentication source.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The UemAccess Authentication Source.
        /// </summary>
        UemAccess = 1,

        /// <summary>
        /// The WS1Access Authentication Source.
        /// </summary>
        Ws1Access = 2,
    }
}
