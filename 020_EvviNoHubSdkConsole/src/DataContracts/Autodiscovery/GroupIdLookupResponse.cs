/*
 * Pairs a group identifier with the enrollment URL returned by a group ID lookup.
 */
namespace EvviNo.Hub.Sdk.Console.DataContracts.Autodiscovery
{
    public class GroupIdLookupResponse
    {
        public string EnrollmentUrl { get; set; }

        public string GroupId { get; set; }
    }
}
