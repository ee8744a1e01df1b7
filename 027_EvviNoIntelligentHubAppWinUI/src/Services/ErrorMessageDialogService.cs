/*
 * Turns authentication and registration error codes, or resource keys, into localized error
 * dialogs. The code-based ShowError builds a ContentMessageModel with an OK button, picks a title
 * and body from the resource loader by matching the code, and hands the model to
 * IContentMessageDialogService.ShowAsync. Its Task comes straight from that call and is not
 * awaited. If building the model or starting the dialog throws, the error is logged and a
 * completed Task is returned instead. The string overload treats both arguments as resource keys
 * and does no exception handling.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class ErrorMessageDialogService : IErrorMessageDialogService
    {
        public ErrorMessageDialogService(ILogger<ErrorMessageDialogService> logger, IContentMessageDialogService dialogService, IResourceLoader resourceLoader)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(dialogService, nameof(dialogService));
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));

            Logger = logger;
            DialogService = dialogService;
            ResourceLoader = resourceLoader;
        }

        private IContentMessageDialogService DialogService { get; }

        private ILogger<ErrorMessageDialogService> Logger { get; }

        private IResourceLoader ResourceLoader { get; }

        /// <summary>
        /// Every branch sets both Title and Content. Codes with no branch, including UnknownError, get
        /// the generic request-failed text.
        /// </summary>
        public Task ShowError(AuthenticationRegistrationErrorCodes errorCode = AuthenticationRegistrationErrorCodes.UnknownError)
        {
            // The OK caption is the same for every error code.
            var contentMessage = new ContentMessageModel
            {
                PrimaryButtonText = ResourceLoader.GetString("Okay/Content")
            };
            // The try covers the resource lookups and the start of ShowAsync. Failures that occur
            // later inside the returned Task are not caught here and reach whoever awaits it.
            try
            {
                // Each code is distinct, so the order of this chain does not change which branch
                // runs.
                if (errorCode == AuthenticationRegistrationErrorCodes.UserMismatch)
                {
                    contentMessage.Title = ResourceLoader.GetString("LoginError/Text");
                    // The body is two resource strings joined by a newline, for example a
                    // wrong-user line followed by the mismatch explanation.
                    contentMessage.Content = ResourceLoader.GetString("WrongUser/Text") + "\n" + ResourceLoader.GetString("UserMismatchError/Text");
                }
                else if (errorCode == AuthenticationRegistrationErrorCodes.RefreshFailed)
                {
                    contentMessage.Title = ResourceLoader.GetString("Failed/Text");
                    // A failed refresh uses the generic "Failed" title with a two-line body about
                    // the expired token.
                    contentMessage.Content =
                        ResourceLoader.GetString("RefreshTokenExpiredTitle/Text") + "\n" + ResourceLoader.GetString("RefreshTokenExpired/Text");
                }
                else if (errorCode == AuthenticationRegistrationErrorCodes.BlacklistedDevice)
                {
                    // A blacklisted device is the only case with its own heading and a single-line
                    // body.
                    contentMessage.Title = ResourceLoader.GetString("BlacklistHeading/Text");
                    contentMessage.Content = ResourceLoader.GetString("BlacklistedDeviceContent/Text");
                }
                else if (errorCode == AuthenticationRegistrationErrorCodes.RegistrationFailed)
                {
                    // This and the next four branches share the registration-failed title and
                    // differ only in the body text.
                    contentMessage.Title = ResourceLoader.GetString("RegistrationFailedTitle/Text");
                    contentMessage.Content = ResourceLoader.GetString("RegistrationFailedError/Text");
                }
                else if (errorCode == AuthenticationRegistrationErrorCodes.InvalidMdmGroup)
                {
                    contentMessage.Title = ResourceLoader.GetString("RegistrationFailedTitle/Text");
                    contentMessage.Content = ResourceLoader.GetString("InvalidMdmGroup/Text");
                }
                else if (errorCode == AuthenticationRegistrationErrorCodes.RegisteredUnderAnotherGroup)
                {
                    contentMessage.Title = ResourceLoader.GetString("RegistrationFailedTitle/Text");
                    contentMessage.Content = ResourceLoader.GetString("RegisteredUnderAnotherGroup/Text");
                }
                else if (errorCode == AuthenticationRegistrationErrorCodes.MisMatchedMdmServerUrls)
                {
                    contentMessage.Title = ResourceLoader.GetString("RegistrationFailedTitle/Text");
                    contentMessage.Content = ResourceLoader.GetString("MismatchedMdmServers/Text");
                }
                else if (errorCode == AuthenticationRegistrationErrorCodes.DeviceEnterpriseWipe)
                {
                    contentMessage.Title = ResourceLoader.GetString("RegistrationFailedTitle/Text");
                    contentMessage.Content = ResourceLoader.GetString("DeviceEnterpriseWipe/Text");
                }
                else if (errorCode == AuthenticationRegistrationErrorCodes.UserSessionExpired)
                {
                    // An expired session gets its own title and body, separate from the
                    // registration failures.
                    contentMessage.Title = ResourceLoader.GetString("UserSessionExpiredTitle/Text");
                    contentMessage.Content = ResourceLoader.GetString("UserSessionExpired/Text");
                }
                else if (errorCode == AuthenticationRegistrationErrorCodes.UEMConsoleLoginFailed)
                {
                    // Both UEM console login codes use their own title and description keys.
                    contentMessage.Title = ResourceLoader.GetString("UEMConsoleLoginFailedTitle/Text");
                    contentMessage.Content = ResourceLoader.GetString("UEMConsoleLoginFailedDesc/Text");
                }
                else if (errorCode == AuthenticationRegistrationErrorCodes.UEMConsoleLoginValidationFailed)
                {
                    contentMessage.Title = ResourceLoader.GetString("UEMConsoleLoginValidationFailedTitle/Text");
                    contentMessage.Content = ResourceLoader.GetString("UEMConsoleLoginValidationFailedDesc/Text");
                }
                else
                {
                    // Codes with no branch of their own end here with a two-line generic body.
                    contentMessage.Title = ResourceLoader.GetString("Failed/Text");
                    contentMessage.Content = ResourceLoader.GetString("RequestFailed/Text") + "\n" + ResourceLoader.GetString("UnknownTitle/Text");
                }

                // Returns the dialog Task without awaiting it. The ContentMessageDialogResult is
                // hidden behind the non-generic Task type.
                return DialogService.ShowAsync(contentMessage);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, nameof(ShowError));
            }

            // Reached only after a logged exception. The caller receives a completed Task and no
            // dialog is shown.
            return Task.FromResult(true);
        }

        /// <summary>
        /// title and content are resource keys, not display text, so each is passed to GetString
        /// before display.
        /// </summary>
        public Task ShowError(string title, string content)
        {
            var contentMessage = new ContentMessageModel
            {
                PrimaryButtonText = ResourceLoader.GetString("Okay/Content"), Title = ResourceLoader.GetString(title), Content = ResourceLoader.GetString(content),
            };

            // Nothing is caught here, so a failing lookup or dialog start reaches the caller.
            return DialogService.ShowAsync(contentMessage);
        }
    }
}
