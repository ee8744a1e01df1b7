using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// The parts of one request that an API operation fills before the client sends it.
    /// </summary>
    public class RequestOptions
    {
        /// <summary>Values for the {name} placeholders of the path.</summary>
        public Dictionary<string, string> PathParameters { get; } = new Dictionary<string, string>();

        public Multimap<string, string> QueryParameters { get; } = new Multimap<string, string>();

        /// <summary>Request headers; Content-Type applies to the body.</summary>
        public Multimap<string, string> HeaderParameters { get; } = new Multimap<string, string>();

        /// <summary>The body, sent as JSON.</summary>
        public object Data { get; set; }
    }
}
