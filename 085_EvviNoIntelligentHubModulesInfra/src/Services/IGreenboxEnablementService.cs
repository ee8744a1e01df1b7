using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// The onboarding methods come as a pair: after Show, Completed is expected to be called.
    /// </summary>
    public interface IGreenboxEnablementService
    {
        /// <summary>
        /// Determine by device signal if Greenbox is allowed for the given device.
        /// If yes, will load greenbox endpoints via sfd-bootsrapv3
        /// </summary>
        /// <param name="forceReload"></param>
        /// <returns></returns>
        Task DetermineGreenboxEnablement(bool forceReload);
        /// <summary>
        /// Disable GB through signal and greenbox
        /// </summary>
        /// <returns></returns>
        Task DisableGreenbox();

        void ShowPostEnrollmentOnboarding();

        void CompletedPostEnrollmentOnboarding();
    }
}
