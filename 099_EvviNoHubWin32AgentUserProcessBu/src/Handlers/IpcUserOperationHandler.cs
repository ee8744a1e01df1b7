using System;
using System.DirectoryServices.AccountManagement;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Answers the system process's questions about the logged-in user (HandleApplication): the first
    /// custom-object detail names the operation, an ExpandedPath request carries the path second.
    /// </summary>
    public class IpcUserOperationHandler : IIpcHandler
    {
        private readonly ILogger<IpcUserOperationHandler> logger;

        public IpcUserOperationHandler(ILogger<IpcUserOperationHandler> logger)
        {
            this.logger = logger;
        }

        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            try
            {
                var details = JsonConvert.DeserializeObject<IpcCustomObject>(ipcEntity.RequestObject.ToString()).CustomObjectDetails;
                switch (details[0])
                {
                    case "ExpandedPath":
                        return new IpcResponse { Response = Environment.ExpandEnvironmentVariables(details[1]) };
                    case "GetCurrentUserSid":
                        return new IpcResponse { Response = WindowsIdentity.GetCurrent().User?.Value };
                    case "GetCurrentUserSamAccountName":
                        return new IpcResponse { Response = Environment.UserName };
                    case "GetCurrentUserHomeDirectory":
                        return new IpcResponse { Response = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) };
                    case "GetCurrentUserLanguage":
                        return new IpcResponse { Response = CultureInfo.CurrentUICulture.Name };
                    case "GetCurrentUserUpn":
                    case "GetCurrentUserEmailId":
                    case "GetCurrentUserGuid":
                        return new IpcResponse { Response = GetFromDirectory(details[0]) };
                }

                logger.LogError("Unknown user operation {operation}", details[0]);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "User operation failed.");
            }

            return new IpcResponse(true);
        }

        /// <summary>
        /// Reads the user's directory account; kept apart so that the directory assembly loads only
        /// for these requests.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetFromDirectory(string operation)
        {
            var user = UserPrincipal.Current;
            return operation == "GetCurrentUserUpn" ? user.UserPrincipalName
                : operation == "GetCurrentUserEmailId" ? user.EmailAddress
                : user.Guid?.ToString();
        }
    }
}
