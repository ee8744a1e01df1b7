using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Abstraction for showing a message dialog with the ability to dismiss it programatically
    /// if the conditions allow.
    /// </summary>
    public interface IContentMessageDialogService
    {
        /// <summary>
        /// The result reports how the dialog closed, including programmatic dismissal.
        /// </summary>
        Task<ContentMessageDialogResult> ShowAsync(ContentMessageModel contentMessageModel);
    }
}
