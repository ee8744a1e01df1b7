using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// The support resource links the tenant publishes. Members bind by name.
    /// </summary>
    public class ResourcesLinks
    {
        public SupportResourcesLinks SupportResourcesLinks { get; set; }
    }

    public class SupportResourcesLinks
    {
        public List<ResourcesLink> Default { get; set; }
    }

    public class ResourcesLink
    {
        public string Title { get; set; }

        public string WebLink { get; set; }
    }
}
