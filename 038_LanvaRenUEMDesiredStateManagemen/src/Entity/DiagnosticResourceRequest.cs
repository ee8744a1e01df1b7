/*
 * Bundles a diagnostic request with a resource request.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class DiagnosticResourceRequest
    {
        public DiagnosticRequest DiagnosticRequest { get; set; }
        public ResourceRequest ResourcesRequest { get; set; }
       
    }
}
