using System.Collections.Generic;

namespace LanvaRen.UEM.SyncML.Generator.Model
{
    /// <summary>
    /// Detection and requirement settings for an MSI-style install, with two criteria lists that
    /// start empty rather than null.
    /// </summary>
    public class MsiDeploymentOptions
    {
        public MsiDeploymentOptions()
        {
            // Collections are created here so callers can add criteria without null checks; any
            // deserializer that assigns null afterwards undoes this.
            Initialize();
        }

        private void Initialize()
        {
            // The null checks only matter if Initialize is called again; in a fresh instance both
            // lists are always null at this point.
            if (this.Criteria == null)
            {
                this.Criteria = new List<MsiDeploymentOptionsCriteria>();
            }

            if (this.AppIdentificationCriteria == null)
            {
                this.AppIdentificationCriteria = new List<MsiDeploymentOptionsCriteria>();
            }
        }

        /// <summary>
        /// Nullable so an unset requirement stays distinct from an explicit zero.
        /// </summary>
        public int? DiskSpaceRequired { get; set; }

        public int? DiskSpaceUnit { get; set; }

        public int? DevicePowerRequired { get; set; }

        public int? RamRequired { get; set; }

        public int? RamUnit { get; set; }

        public int? CpuUsage { get; set; }

        public int? InstallContext { get; set; }

        public string InstallCommand { get; set; }

        /// <summary>
        /// A plain bool, so it is false unless set and never "unset" like the nullable settings
        /// above.
        /// </summary>
        public bool AdminPrivileges { get; set; }

        public int? InstallDeviceRestart { get; set; }

        public int? UninstallDeviceRestart { get; set; }

        public int? RetryCount { get; set; }

        public int? RetryInterval { get; set; }

        public int? InstallTimeout { get; set; }

        public bool UseAdditionalCriteria { get; set; }

        /// <summary>
        /// Not nullable; defaults to 0 when no identification method is chosen.
        /// </summary>
        public int IdentifyApplicationBy { get; set; }

        /// <summary>
        /// Kept by hand and not derived from AppIdentificationCriteria, so the two can disagree.
        /// </summary>
        public int AppIdentificationCriteriaCount { get; set; }

        public int ScriptTypeId { get; set; }

        public string CommandScript { get; set; }

        public int? CustomScriptFileId { get; set; }

        public int? SuccessExitCode { get; set; }

        public string Publisher { get; set; }

        public string Name { get; set; }

        public string Architecture { get; set; }

        public string IdentityId { get; set; }

        public string Revision { get; set; }

        /// <summary>
        /// Installer Reboot Exit Code
        /// </summary>
        public string InstallerRebootExitCode { get; set; }

        /// <summary>
        /// Installer Success Exit Code
        /// </summary>
        public string InstallerSuccessExitCode { get; set; }

        /// <summary>
        /// Carried as data; nothing in this class enforces it.
        /// </summary>
        public bool IsNotEditable { get; set; }

        /// <summary>
        /// Restart deadline in days [0-90]
        /// </summary>
        public int RestartDeadlineInDays { get; set; }


        /// <summary>
        /// Used for fetching script file from blob store for custom command scripts
        /// </summary>
        public WindowsAppFile CustomScriptFileEntity { get; set; }


        /// <summary>
        /// List of app identification criteria for saving and fetching in appservice flow
        /// 
        /// </summary>
        public List<MsiDeploymentOptionsCriteria> AppIdentificationCriteria { get; set; }

        /// <summary>
        /// List of criteria of the deployment options
        /// </summary>
        public List<MsiDeploymentOptionsCriteria> Criteria { get; set; }

        /// <summary>
        /// Hash of MsiDeploymentOptions
        /// </summary>
        public string DeploymentOptionsHash { get; set; }
    }
}
