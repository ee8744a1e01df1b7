namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    using System.Collections.Generic;

    /// <summary>
    /// Entitlement sub-types grouped by the virtual app client that launches them.
    /// </summary>
    public static class AppTypeResourceConstants
    {
        /// <summary>
        /// Sub-types launched through Horizon.
        /// </summary>
        public static readonly IReadOnlyCollection<string> HorizonResources = new HashSet<string>
        {
            HorizonSubType.HorizonMultiCloudApplication,
            HorizonSubType.HorizonMultiCloudDesktop,
            HorizonSubType.TitanApplication,
            HorizonSubType.TitanDesktop,
        };

        /// <summary>
        /// Sub-types launched through the Citrix receiver.
        /// </summary>
        public static readonly IReadOnlyCollection<string> CitrixResources = new HashSet<string>
        {
            VirtualAppConstants.CITRIX,
        };
    }
}
