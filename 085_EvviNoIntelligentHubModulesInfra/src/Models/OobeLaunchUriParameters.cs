/*
 * Pulls three values from an already-parsed query dictionary once, at construction, and reports
 * whether all three can be used. A key that is absent becomes string.Empty, so IsValidLaunchUri
 * needs only a whitespace check.
 */
using System.Collections.Generic;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    public class OobeLaunchUriParameters
    {
        public OobeLaunchUriParameters(Dictionary<string, string> queryParameters)
        {
            Validator.ValidateObject(queryParameters, nameof(queryParameters));

            // Get tenant url
            this.VidmUrl = queryParameters.TryGetValue(this.VidmUrlKey, out string url) ? url : string.Empty;

            // Get udid
            this.MdmUdid = queryParameters.TryGetValue(this.MdmIdKey, out string udid) ? udid : string.Empty;

            // Get one time token
            this.OneTimeToken = queryParameters.TryGetValue(this.OtaKey, out string ota) ? ota : string.Empty;
        }

        public string VidmUrl { get; }

        public string MdmUdid { get; }

        // Ota token is otp token
        public string OneTimeToken { get; }

        /// <summary>
        /// The keys are fixed lowercase text; whether a key with different casing in the query
        /// matches depends on the dictionary's comparer.
        /// </summary>
        private string VidmUrlKey { get => "vidmurl"; }
        private string MdmIdKey { get => "mdmid"; }

        private string OtaKey { get => "ota"; }

        /// <summary>
        /// True only when all three values contain a non-whitespace character; for example, ota=" "
        /// makes it false.
        /// </summary>
        public bool IsValidLaunchUri()
        {
            if (!string.IsNullOrWhiteSpace(this.VidmUrl) &&
               !string.IsNullOrWhiteSpace(this.MdmUdid) &&
               !string.IsNullOrWhiteSpace(this.OneTimeToken))
            {
                return true;
            }

            return false;
        }
    }
}
