using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    ///  Handle any app upgrade scenario here.
    ///  Handler any hub upgrade task which has to be done at startup.
    /// </summary>
    public interface IAppUpgradeService
    {
        /// <summary>
        /// Runs upgrade tasks at startup. Callers should await it before work that depends on
        /// upgraded state.
        /// </summary>
        Task HandleAppUpgrade();
    }
}
