namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    using System.Collections.Generic;

    using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

    /// <summary>
    /// A Catalog EULA are has EULA info and all the relevant Catalog contained in its.
    /// </summary>
    public class AppEulaInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppEulaInfo"/> class.
        /// </summary>
        /// <param name="eulaUUID">Eula UUID.</param>
        /// <param name="entitlements">catalog contained in Eula.</param>
        public AppEulaInfo(string eulaUUID, List<EntitlementWeb> entitlements)
        {
            // Both arguments are stored as given. The list reference is shared with the caller, so
            // later changes to it show up here.
            this.EulaUUID = eulaUUID;
            this.Entitlements = entitlements;
        }

        /// <summary>
        /// Gets the UUID of Eula.
        /// </summary>
        public string EulaUUID { get; }

        /// <summary>
        /// Gets or sets the Eula detail this can be null.
        /// </summary>
        public AppEulaDetail? EulaDetail { get; set; } = null;

        /// <summary>
        /// Gets the catalog contained in Eula.
        /// </summary>
        public List<EntitlementWeb> Entitlements { get; }
    }
}
