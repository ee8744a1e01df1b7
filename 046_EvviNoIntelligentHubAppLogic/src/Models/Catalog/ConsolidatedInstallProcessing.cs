namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    using System.Collections.Generic;

    /// <summary>
    /// ConsolidatedInstallProcessing.
    /// </summary>
    public class ConsolidatedInstallProcessing
    {
        /// <summary>
        /// Gets or sets OobeFlowInitiated.
        /// </summary>
        public bool OobeFlowInitiated { get; set; }

        /// <summary>
        /// Gets or sets the list of apps.
        /// </summary>
        public List<ProcessedApplicationStatusDto> ProcessedApps { get; set; } = new List<ProcessedApplicationStatusDto>();
    }
}
