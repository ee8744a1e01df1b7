using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Navigation;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation
{
    /// <summary>
    /// Adds an awaitable hook that runs before leaving a view, so async work can finish before
    /// navigation goes on.
    /// </summary>
    public interface IViewNavigationAware : INavigationAware
    {
        /// <summary>
        /// This method is invoked by the 'navigator' when the user attempts to 'navigate from' the current view.
        /// This is in addition to INavigationAware.IsNavigationTarget and INavigationAware.OnNavigatingFrom methods.
        /// </summary>
        /// <returns></returns>
        Task PreviewNavigationFrom();
    }
}
