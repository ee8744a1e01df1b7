/*
 * Treats every DeploymentState ordered after FinalDetection as a dependency state.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    public static class DeploymentStateExtensions
    {
        public static bool IsDependencyState(this DeploymentState state) => state > DeploymentState.FinalDetection;
    }
}
