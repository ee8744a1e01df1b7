using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.DataContract;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// Represents the adapter details.
    /// </summary>
    public class AdapterDetails
    {
        /// <summary>
        /// Initializes an instance of <see cref="AdapterDetails"/>.
        /// </summary>
        public AdapterDetails()
        {
            // Only the identity provider is pre-created, so it is non-null even if the JSON omits
            // "idp". Mdm and Workspace stay null when their keys are absent, so callers must check
            // them.
            this.IdentityProvider = new IdentityProvider();
        }

        /// <summary>
        /// Gets or sets the authenvironment Identity provider.
        /// </summary>
        [JsonProperty(PropertyName = "idp")]
        public IdentityProvider IdentityProvider { get; set; }

        /// <summary>
        /// Gets or sets the MDM Adapter.
        /// </summary>
        [JsonProperty(PropertyName = "mdm")]
        public Mdm Mdm { get; set; }

        /// <summary>
        /// Gets or sets the Workspace Adapter.
        /// </summary>
        [JsonProperty(PropertyName = "workspace")]
        public Workspace Workspace { get; set; }
    }
}
