namespace EvviNo.Hub.DeviceManagementResources.Apps.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using Newtonsoft.Json;

    /// <summary>
    /// Model used for app processing request.
    /// </summary>
    public class ApplicationProcessingRequest
    {
       /// <summary>
       /// Gets or sets ManagedAppUuid.
       /// </summary>
       public Guid Uuid { get; set; }

       /// <summary>
       /// Gets or sets ApllicationName.
       /// </summary>
       public string Name { get; set; }

       /// <summary>
       /// Gets or sets Productcode.
       /// </summary>
       public string ProductCode { get; set; }

       /// <summary>
       /// Gets or sets Target.
       /// </summary>
       public string Target { get; set; }

       /// <summary>
       /// Gets or sets a value indicating whether app is required or optional.
       /// </summary>
       public bool IsRequiredApp { get; set; }
       /// <summary>
       /// Gets or sets app versions.
       /// </summary>
       public string Version { get; set; }

       /// <summary>
       /// Gets or sets PackageIdentifier for macOS.
       /// </summary>
       public string PackageIdentifier { get; set; }

       /// <summary>
       /// Gets or sets WorkflowUuid.
       /// </summary>
       public string WorkflowUuid { get; set; }

       /// <summary>
       /// Gets or sets application Source Type.
       /// </summary>
       public string ApplicationSourceType { get; set; }

       /// <summary>
       /// Gets or sets a value indicating whether the app is evm.
       /// </summary>
       public bool IsEvm { get; set; }

        /// <summary>
        /// Gets or sets installer related meta data.
        /// </summary>
        public IDictionary<string, string> MetaData { get; set; }

        /// <summary>
        /// Gets or sets list of action sources.
        /// </summary>
        public List<Source> ActionSource { get; set; }

        /// <summary>
        /// Gets or sets app deployment version uuid.
        /// </summary>
        public string DeploymentVersionUuid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to bypass ARP check.
        /// </summary>
        public bool ByPassARPCheck { get; set; }

        /// <summary>
        /// Gets or sets a a value defining whether current install is generated onetimeover ride or not 
        /// </summary>
        public bool IsGeneratedByOnetimeOverride { get; set; }

        /// <summary>
        /// Gets or sets rollback version
        /// </summary>
        public string? RollbackAppBuildVersion { get; set; }

        /// <summary>
        /// Gets or sets rollback app context.
        /// </summary>
        public string? RollbackAppContext { get; set; }
    }
}
