using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    /// <summary>
    /// Holds the product provision entities built from a JSON manifest.
    /// </summary>
    public interface IManifestEntity
    {
        /// <summary>
        /// Gets or sets the provision entities
        /// </summary>
        public ProductProvisionEntity[] ProductProvisionEntities { get; set; }

        /// <summary>
        /// Gets the manifest instance for specified JSON string
        /// </summary>
        /// <param name="jsonString">Json string used to retrieve the manifest object.</param>
        /// <returns>An instance of Manifest</returns>
        Task<IManifestEntity> GetManifestAsync(string jsonString);
    }
}
