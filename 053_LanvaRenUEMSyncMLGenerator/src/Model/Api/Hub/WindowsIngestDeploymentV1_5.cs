/*
 * Deployment type with fixed ManifestVersion "1.5", matching the deployment_v1_5 manifest key.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
    public class WindowsIngestDeploymentV1_5 : IWindowsIngestDeployment
    {
        public string ManifestVersion => "1.5";
    }
}
