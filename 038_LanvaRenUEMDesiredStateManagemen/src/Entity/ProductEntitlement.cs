using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Represents entity for product entitlement.
    /// </summary>
    public class ProductEntitlement : Entitlement
    {
        /// <summary>
        /// Gets or sets what is the max job retry count.
        /// </summary>
        public int MaxJobRetryCount { get; set; }

        /// <summary>
        /// Gets or sets what mode the product should be deployed.
        /// </summary>
        public DeploymentMode DeploymentMode { get; set; }

        /// <summary>
        /// Gets or sets whether the product should be retried automatically.
        /// </summary>
        public bool AutoRetry { get; set; }

        /// <summary>
        /// Gets or sets the sub-resources of the product.
        /// </summary>
        public List<SubResource> SubResources { get; set; }
    }
}
