using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface for Navigation
    /// </summary>
    public interface IHubNavigationService
    {
        /// <summary>
        /// This method is used to navigate to the next page with the params
        /// configured for the experience in the navigation service.
        /// </summary>
        /// <param name="nextPage">Next page name in which we have to navigate.</param>
        /// <param name="param">Parameters if any.</param>
        void NavigateToNextPage(Experience nextPage, object param = null, bool forceNavigate = false);
    }
}
