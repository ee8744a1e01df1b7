/*
 * Reads a group ID validation reply as a header that adds a session ID, a code with a
 * notification, and the next-step details.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService
{
    public class GroupIdValidationResponse
    {
        /// <summary>
        /// The JSON "NextStep" object is read into this property under a different name.
        /// </summary>
        [JsonProperty(PropertyName = "NextStep")]
        public GroupIdentifierResponse GroupIdResponse { get; set; }

        public ResponseHeaderCollection Header { get; set; }

        public StatusResponse Status { get; set; }
    }

    public class ResponseHeaderCollection
    {
        public int ProtocolRevision { get; set; }

        public string Language { get; set; }

        public int Mode { get; set; }

        public string SessionId { get; set; }
    }

    public class StatusResponse
    {
        public int Code { get; set; }

        public string Notification { get; set; }
    }
}
