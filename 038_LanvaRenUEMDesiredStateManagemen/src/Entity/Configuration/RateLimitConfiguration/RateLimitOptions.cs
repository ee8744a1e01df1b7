/*
 * Defines client rate-limit settings: an enable flag, the client id header (default "x-clientId"),
 * the rejection status code (default 429), and a rule list that is empty, not null, by default.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Configuration.RateLimitConfiguration
{
    public class ClientRateLimitOptions
    {
        public bool EnableEndpointRateLimiting { get; set; }
        public string ClientIdHeader { get; set; } = "x-clientId";
        public int HttpStatusCode { get; set; } = 429;
        public IEnumerable<RateLimitRule> GeneralRules { get; set; } = Enumerable.Empty<RateLimitRule>();
    }

    public class RateLimitRule
    {
        /// <summary>
        /// A rule with no settings covers all endpoints over one second, with a limit of zero.
        /// </summary>
        public string Endpoint { get; set; } = "*";
        public string Period { get; set; } = "1s";
        public int Limit { get; set; }
    }
}
