/*
 * Dialog contract that exposes a read-only data context and takes NavigationParameters through a
 * setter method.
 */
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    public interface IContentDialog
    {
        object DataContext { get; }

        void SetNavigationParameters(NavigationParameters navigationParameters);
    }
}
