using System.Threading.Tasks;
using EvviNo.Hub.HubApi;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface to service to provide the PostEnrollment settings.
    /// </summary>
    public interface IPostEnrollmentSettingsService
    {
        /// <summary>
        /// Get the post enrollment settings.
        /// </summary>
        /// <returns></returns>
        Task<PostEnrollmentSettings> GetPostEnrollmentSettings();
    }
}
