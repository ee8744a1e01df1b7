using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// AdapterDetails Object
    /// </summary>
    public class AdapterDetails
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AdapterDetails()
        {
            // IdentityProvider is created in the constructor, while Mdm and Workspace remain null
            // unless the JSON supplies them.
            IdentityProvider = new();
        }

        /// <summary>
        /// IdentityProvider settings
        /// </summary>
        [JsonProperty(PropertyName = "idp")]
        public IdentityProvider IdentityProvider { get; set; }

        /// <summary>
        /// Mdm settings
        /// </summary>
        [JsonProperty(PropertyName = "mdm")]
        public Mdm Mdm { get; set; }

        /// <summary>
        /// Workspace settings
        /// </summary>
        [JsonProperty(PropertyName = "workspace")]
        public Workspace Workspace { get; set; }
    }
}
