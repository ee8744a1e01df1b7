/*
 * Holds an application identifier and install context with lists of content and deployment
 * manifest strings. Both lists start empty, so they can be added to without a null check.
 */
using System.Collections.Generic;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    public class ApplicationEntity
    {
        public string ApplicationIdentifier { get; set; }

        public string InstallContext { get; set; }

        public IList<string> ContentManifests { get; set; } = new List<string>();

        public IList<string> DeploymentManifests { get; set; } = new List<string>();
    }
}
