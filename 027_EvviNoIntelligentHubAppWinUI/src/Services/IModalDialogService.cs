using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// Navigation that shows an experience's page in a modal dialog instead of the main frame; the
    /// page must be an IContentDialog.
    /// </summary>
    public interface IModalDialogService : IHubNavigationService
    {
    }
}
