using System;

namespace LanvaRen.UEM.SyncML.Generator.Model
{
    /// <summary>
    /// A package the application needs installed first, sent to the device with its own file.
    /// </summary>
    public class WindowsAppDependency
    {
        public WindowsAppDependency()
        {
        }

        /// <summary>
        /// HUB Id from the LAPSE and used later by DLO
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Package identifier of the dependency
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Version of the dependency. This is the PackageVersion of the application
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Architecture of the dependency
        /// </summary>
        public int ProcessorArchitectureId { get; set; }

        /// <summary>
        /// Required only for MSIX apps
        /// </summary>
        public string PackageFamilyName { get; set; }

        /// <summary>
        /// Required for MSIX apps
        /// </summary>
        public string BuildVersion { get; set; }

        /// <summary>
        /// Null by default, unlike the file fields of WindowsApplication.
        /// </summary>
        public WindowsAppFile DependencyFileEntity { get; set; }
    }
}
