/*
 * Builds a group ID validation request from three parts: a header with protocol revision, language
 * and mode, a device with identifier and integer type, and the group ID.
 */
namespace EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService
{
    public class GroupIdValidationRequest
    {
        public RequestHeaderCollection Header { get; set; }
        public DeviceDetail Device { get; set; }
        public string GroupId { get; set; }
    }

    public class DeviceDetail
    {
        public string Identifier { get; set; }

        public int Type { get; set; }
    }

    public class RequestHeaderCollection
    {
        public int ProtocolRevision { get; set; }

        public string Language { get; set; }

        public int Mode { get; set; }
    }
}
