using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Two entry points: one parses JSON into a manifest, the other runs an already built manifest.
    /// </summary>
    public interface IProvisionHandlerHelper
    {
        /// <summary>
        /// Processes the provising commands
        /// </summary>
        /// <param name="jsonResponse">Json string used to execute the provisioning json</param>
        /// <returns>Status of the process</returns>
        Task<IManifestEntity> ProcessAllProvisionsAsync(string jsonResponse);

        /// <summary>
        /// Processes the provising commands
        /// </summary>
        /// <param name="manifestEntity">Manifest data</param>
        /// <returns>Status of the process</returns>
        Task<IManifestEntity> ProcessAllProvisionsAsync(IManifestEntity manifestEntity);
    }
}
