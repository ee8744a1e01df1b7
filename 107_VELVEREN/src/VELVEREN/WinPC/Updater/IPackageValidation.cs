using System.Collections.Generic;
using EvviNo.Hub.UpdateManager;

namespace VELVEREN.WinPC.Updater
{
    /// <summary>
    /// Defines the contract for package validation
    /// </summary>
    public interface IPackageValidation
    {
        /// <summary>
        /// Validate the Hub installation directory and collect the paths of all installed files.
        /// </summary>
        /// <returns>A dictionary of all files in the installation</returns>
        Dictionary<string, ManifestFileProps> ValidateAgentInstallation();
    }
}
