using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Handles display the popup for error using hub components in Native application(Standby Ui)
    /// </summary>
    public interface IErrorMessageDialogService
    {
        /// <summary>
        /// Shows the error dialog message
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        Task ShowError(AuthenticationRegistrationErrorCodes errorCode = AuthenticationRegistrationErrorCodes.UnknownError);

        /// <summary>
        /// Shows the error dialog message from deserialized NT endpoint response
        /// </summary>
        /// <returns></returns>
        Task ShowError(string title, string content);
    }
}
