using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Resource Service Diagnostic Request.
    /// </summary>
    public class ResourceServiceDiagnosticRequest
    {
        /// <summary>
        /// This is the <see cref="ResourceServiceRequest"/> required by the IResourceService.
        /// </summary>
        public ResourceServiceRequest ResourceServiceRequest { get; set; }

        /// <summary>
        /// This is the <see cref="DiagnosticRequest"/> required by the IResourceService.
        /// </summary>
        public DiagnosticRequest DiagnosticRequest { get; set; }
    }
}
