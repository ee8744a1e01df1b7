using System;
using System.Collections.Generic;
using LanvaRen.UEM.SyncML.Generator.Enum;

namespace LanvaRen.UEM.SyncML.Generator.Model
{
    /// <summary>
    /// Configuration from the admin 
    /// Not necessarily in binary format 
    /// </summary>
    public class WindowsApplication
    {
        /// <summary>
        /// All reference members start as empty objects, so callers can fill nested fields
        /// directly.
        /// </summary>
        public WindowsApplication()
        {
            Initialize();
        }

        /// <summary>
        /// In a new instance every check passes, so each member gets a fresh, unshared object.
        /// </summary>
        private void Initialize()
        {
            if (this.BinaryFile == null)
            {
                this.BinaryFile = new WindowsAppFile();
            }

            // Created even when the app is not an MSIX bundle, so an empty file object is not a
            // sign of a bundle.
            if (this.X64ArchitectureApplicationFile == null)
            {
                this.X64ArchitectureApplicationFile = new WindowsAppFile();
            }

            if (this.X86ArchitectureApplicationFile == null)
            {
                this.X86ArchitectureApplicationFile = new WindowsAppFile();
            }

            if (this.ApplicationTransforms == null)
            {
                // Each tuple pairs an int and a string with a transform file; the meaning of the
                // first two is set by callers.
                this.ApplicationTransforms = new List<Tuple<int, string, WindowsAppFile>>();
            }

            if (this.ApplicationPatches == null)
            {
                this.ApplicationPatches = new List<WindowsAppFile>();
            }

            if (this.DeploymentOptions == null)
            {
                // Always created, although only MSI installs use it.
                this.DeploymentOptions = new MsiDeploymentOptions();
            }

            if (this.ApplicationUninstallProcess == null)
            {
                this.ApplicationUninstallProcess = new WindowsAppUninstallProcess();
            }

            if (this.AppDependencies == null)
            {
                this.AppDependencies = new List<WindowsAppDependency>();
            }

            if (this.AppDependencyUrls == null)
            {
                // Keyed by string with no comparer given, so keys are case-sensitive.
                this.AppDependencyUrls = new Dictionary<string, string>();
            }
        }

        public string Name { get; set; }

        /// <summary>
        /// Kept as a string apart from PackageVersion and the int InternalVersion; nothing ties
        /// them together.
        /// </summary>
        public string BuildPackageVersion { get; set; }

        public string PackageVersion { get; set; }

        /// <summary>
        /// Product GUID for MSI
        /// Package Identifier for appx
        /// </summary>
        public string UniqueApplicationIdentifier { get; set; }

        /// <summary>
        /// Version Code for Apk
        /// Package Version for appx
        /// </summary>
        public int InternalVersion { get; set; }

        /// <summary>
        /// MSI, EXE, Script, MSIX, APPX
        /// </summary>
        public FileType ApplicationFileType { get; set; }

        /// <summary>
        /// Used for MSIX deployment
        /// </summary>
        public string PackageFamilyName { get; set; }

        public WindowsAppFile BinaryFile { get; set; }

        /// <summary>
        /// Only for MSIX bundle
        /// </summary>
        public WindowsAppFile X64ArchitectureApplicationFile { get; set; }

        /// <summary>
        /// Only for MSIX bundle
        /// </summary>
        public WindowsAppFile X86ArchitectureApplicationFile { get; set; }

        public List<Tuple<int, string, WindowsAppFile>> ApplicationTransforms { get; set; }

        public List<WindowsAppFile> ApplicationPatches { get; set; }

        public string ContentManifestGuid { get; set; }

        public string ApplicationUrl { get; set; }

        /// <summary>
        /// Starts empty; callers add to it and do not replace it.
        /// </summary>
        public Dictionary<string, string> AppDependencyUrls { get; set; }

        /*
         * 
         * Only for MSI apps installs.
         * 
         * This class contains all other properties to describe MSI Deployment Decision
         * 
         * 
         */
        public MsiDeploymentOptions DeploymentOptions { get; set; }

        public WindowsAppUninstallProcess ApplicationUninstallProcess { get; set; }

        public List<WindowsAppDependency> AppDependencies { get; set; }

        /// <summary>
        /// Only populated for MSI file hosted server for MSI apps (LUKE Server)
        /// </summary>
        public bool IsDependencyFile { get; set; }

        /// <summary>
        /// This is used to construct the App URL
        /// It is DeploymentVersionUuid in ColGroupAppDeploymentVersions
        /// </summary>
        public string DeploymentVersionUuid { get; set; }
    }
}
