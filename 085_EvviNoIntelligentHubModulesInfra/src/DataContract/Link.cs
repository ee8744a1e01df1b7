namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// The links of one entitled app or bookmark; each binds by name and is null when the JSON
    /// omits it.
    /// </summary>
    public class Link
    {
        public HubLandingV4.HrefLink icon { get; set; }
        public HubLandingV4.HrefLink install { get; set; }
        public HubLandingV4.HrefLink uninstall { get; set; }
        public HubLandingV4.HrefLink favorites { get; set; }
        public HubLandingV4.HrefLink launch { get; set; }
        public HubLandingV4.HrefLink appDetails { get; set; }
        public HubLandingV4.HrefLink appsInPackage { get; set; }
        public HubLandingV4.HrefLink appLaunchUrlsV2 { get; set; }
        public HubLandingV4.HrefLink horizonMultiCloudAppLaunchUrls { get; set; }
        public HubLandingV4.HrefLink titanAppLaunchUrls { get; set; }
        public HubLandingV4.HrefLink resetDesktop { get; set; }
    }
}
