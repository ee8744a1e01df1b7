/*
 * Mutable OAuth request settings, each preset with a default.
 */
using System;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    public class VidmOAuthSettings
    {
        public string ApplicationProductId { get; set; } = "GreenBox-TemplateId";
        public string RedirectUri { get; set; } = "awgb://oauth2";
        public string ResponseType { get; set; } = "code";

        public string Type { get; set; } = "register";

        /// <summary>
        /// Each instance gets a new random GUID when it is created, unless a caller overwrites it.
        /// </summary>
        public string State { get; set; } = Guid.NewGuid().ToString();
    }
}
