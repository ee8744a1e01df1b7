using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public interface IDesiredStateCalculator
    {
        Task<ResourcesResponse> CalculateDesiredStateAsync(ResourceRequest resourcesRequest, CancellationToken cancellationToken);

        /// <summary>
        /// Calculates the desired state of the device based on the resource request.
        /// </summary>
        /// <param name="diagnosticResourceRequest">Object containing the request parameters.</param>
        Task<(ResourcesResponse, Object)> CalculateDesiredStateWithDiagnosticAsync(DiagnosticResourceRequest diagnosticResourceRequest, CancellationToken cancellationToken);
    }
}
