/*
 * Declares web view helpers: the web service endpoints, install statuses for a set of app ids, and
 * an error display.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IGbWebViewBaseHelper
    {
        IWsEndpoints WsEndpoints { get; }

        List<AppInstallStatus> GetAppStatuses(string[] appIds);

        /// <summary>
        /// When no argument is given, the error code defaults to UnknownError.
        /// </summary>
        Task ShowError(AuthenticationRegistrationErrorCodes errorCode = AuthenticationRegistrationErrorCodes.UnknownError);
    }
}
