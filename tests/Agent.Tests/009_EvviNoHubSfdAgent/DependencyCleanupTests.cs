using System;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Schemas;
using Xunit;

namespace Agent.Tests.SfdAgent
{
    /// <summary>
    /// When an app's new version no longer names a dependency the app still holds, the deployment plan removes that
    /// dependency: it walks the held dependencies for each one the manifest no longer names.
    /// </summary>
    public class DependencyCleanupTests
    {
        [Fact]
        public void ADroppedDependencyAfterAKeptOneIsFound()
        {
            Guid kept = Guid.NewGuid(), dropped = Guid.NewGuid();
            var manifest = new DeploymentManifest
            {
                Dependencies = new[] { new DeploymentManifestDependency { DeploymentManifestId = kept.ToString("B"), AutoInstall = true } }
            };

            Assert.True(DeploymentPlan.NextDanglingDependency(manifest, new[] { kept, dropped }, ushort.MaxValue, out var index, out var id));
            Assert.Equal(1, index);
            Assert.Equal(dropped, id);
        }
    }
}
