using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// This is to serve all hub-wide pop-ups/message dialogs requirements
    /// </summary>
    public interface IMessageDialogService
    {
        /// <summary>
        /// Shows the message dialog based on the input parameters
        /// </summary>
        /// <param name="title">Title of the message dialog</param>
        /// <param name="message">The message content for message dialog</param>
        /// <param name="messageDialogActions">Dynamic list of Actions and ActionText to be shown when the Dialog initializes</param>
        /// <returns></returns>
        Task<ContentMessageDialogResult> ShowMessageDialog(string title, string message, params MessageDialogAction[] messageDialogActions);
    }
}
