using System.Drawing;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface for Branding Service which contains the required methods and properties
    /// </summary>
    public interface IBrandingService
    {
        /// <summary>
        /// Indicator of if the color are being modified
        /// </summary>
        bool IsBrandingCustomized { get; set; }

        /// <summary>
        /// Indicator of ff the color has been applied
        /// </summary>
        bool IsBrandingApplied { get; set; }

        /// <summary>
        /// Indictor to assert the color hex is dark or not
        /// </summary>
        bool IsThemeColorDark { get; set; }

        /// <summary>
        /// Gets the branding json
        /// </summary>
        /// <returns></returns>
        Task<bool> GetBrandingAsync();

        /// <summary>
        /// Gets the color resources
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        Color GetColorResource(string key);

        /// <summary>
        /// Gets the images path
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetImagePath(string key);

        /// <summary>
        /// Gets the resource value based on key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetResourceValue(string key);

        /// <summary>
        /// Indicator to show if the branding logo svg is available
        /// </summary>
        /// <returns></returns>
        Task<bool> IsBrandingLogoAvailable();
    }
}
