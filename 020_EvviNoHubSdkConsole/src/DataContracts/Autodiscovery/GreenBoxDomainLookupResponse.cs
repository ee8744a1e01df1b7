/*
 * Holds a domain lookup reply: a URL, a status code, a tenant group and a message of any shape.
 */
namespace EvviNo.Hub.Sdk.Console.DataContracts.Autodiscovery
{
    public class GreenBoxDomainLookupResponse
    {
        public string GreenboxUrl { get; set; }

        public object Message { get; set; }

        public int Status { get; set; }

        public string TenantGroup { get; set; }
    }
}
