/*
 * Declares a bookmark dialog whose web link tile argument is optional and returns a boolean.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IWebLinkBookmarkDialogService
    {
        Task<bool> ShowAsync(WebLinkTile webLinkTile = default);
    }
}
