namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Represents different types of applications in the hub. 
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// Native application type. 
        /// </summary>
        Native = 0,

        /// <summary>
        /// Win32 Application type. 
        /// </summary>
        Win32 = 1,

        /// <summary>
        /// A directly connected web application. 
        /// </summary>
        Web = 2,

        /// <summary>
        /// A virtually hosted application (ex. Horizon View, Citrix Receiver) 
        /// </summary>
        Virtual = 3
    }
}
