namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Entities.Resources
{
    /// <summary>
    /// The "appType" value of a catalog launch callback: which client opens the app link.
    /// </summary>
    public enum DeviceAppType
    {
        /// <summary>
        /// Any other link, opened as it is.
        /// </summary>
        Other = 0,

        /// <summary>
        /// The classic Windows virtual app client (type 1, see ILauncherService.IsAppInstalled).
        /// </summary>
        WindowsClassic = 1,
    }
}
