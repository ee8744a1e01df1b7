/*
 * Builds a device status report when the hub asks and copies it into the hub app's LocalState
 * reports folder. OnStartup picks the app package folder, stores a path template containing
 * %localappdata% and registers HandleHubMessageAsync, so the template is set before requests
 * arrive. Each request tries a process-wide lock without waiting, then has the diagnostic handler
 * create the report. It expands the template locally, or over IPC when in system context, and
 * copies the file there. The reply is OK with true only when the copy finished.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.WUA.Diagnostic.Business;

namespace EvviNo.Hub.Win32Agent.Business.Requests.HubStatus
{
    public class HubStatusHandler : IWin32Agent
    {
        /// <summary>
        /// Set only by OnStartup and still holds the unexpanded %localappdata% variable;
        /// GetUserFolderPathAsync expands it on each request.
        /// </summary>
        private string hubStatusFilePath;
        private readonly IIpcHelper ipcHelper;
        private readonly ILogger<HubStatusHandler> logger;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly EvviNo.WUA.Diagnostic.Business.IDiagnosticHandler diagnosticHandler;
        private readonly IHelper helper;
        /// <summary>
        /// Static, so at most one report is built at a time across all instances of this handler.
        /// </summary>
        private static readonly SemaphoreSlim HubStatusLock = new SemaphoreSlim(1, 1);

        public HubStatusHandler(IFileSystemWrapper fileSystemWrapper, IIpcHelper ipcHelper, EvviNo.WUA.Diagnostic.Business.IDiagnosticHandler diagnosticHandler, IHelper helper, ILogger<HubStatusHandler> logger)
        {
            Enforce.NotNull(fileSystemWrapper, nameof(fileSystemWrapper));
            Enforce.NotNull(ipcHelper, nameof(ipcHelper));
            Enforce.NotNull(diagnosticHandler, nameof(diagnosticHandler));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(logger, nameof(logger));

            this.fileSystemWrapper = fileSystemWrapper;
            this.ipcHelper = ipcHelper;
            this.diagnosticHandler = diagnosticHandler;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Gets Name of Handler
        /// </summary>
        public string Name
        {
            get
            {
                return nameof(HubStatusHandler);
            }
        }

        /// <summary>
        /// Gets Client
        /// </summary>
        public IClient Client { get; private set; }

        /// <summary>
        /// Register Executables to Handler
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public Task OnStartup(IClient client)
        {
            this.Client = client;

            // HubWinUiAvailable selects which of the two package folders receives the report.
            string appId = helper.HubWinUiAvailable ? "LanvaRenLLC.EvviNoIntelligentHubWinUI_htcwkw4rx2gx4" : "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4";

            hubStatusFilePath = @"%localappdata%\Packages\" + appId + @"\LocalState\reports\HubStatus.html"; 

            return client.RegisterRequestHandlerAsync(this, "Evteto.Hub.HubStatus", HandleHubMessageAsync, NotifyType.MESSAGE);
        }

        /// <summary>
        /// HandleHubMessageAsync
        /// </summary>
        /// <param name="hubMessage"></param>
        /// <returns></returns>
        public async Task<HubResponse> HandleHubMessageAsync(HubMessage hubMessage)
        {
            bool reportCreated = false;
            this.logger.LogInformation("Received Hub Status Request, Id: {id}", hubMessage.Id);

            // With a zero timeout, a request that arrives while a report is being built is not
            // queued; it is answered with BadRequest and false.
            if (await HubStatusLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
            {
                try
                {
                    reportCreated = await CreateHubStatusReportAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Failed to complete hub status request, Id: {id}", hubMessage.Id);
                }
                finally
                {
                    // Released in finally so that a failing report cannot keep the lock and reject
                    // every later request.
                    HubStatusLock.Release();
                }
            }
            else
            {
                this.logger.LogInformation("Hub Status already in progress.");
            }

            return new HubResponse
            {
                Status = reportCreated ? MessageStatus.OK : MessageStatus.BadRequest,
                Content = reportCreated.ToHubData()
            };
        }

        /// <summary>
        /// Runs three steps in order: generate the report under the given file name, resolve the
        /// user's destination path, then copy. An exception from the first two steps is caught here
        /// and yields false.
        /// </summary>
        private async Task<bool> CreateHubStatusReportAsync()
        {
            try
            {
                string reportPath = diagnosticHandler.CreateDeviceStatusReport("HubStatus.html");
                string destinationPath = await GetUserFolderPathAsync().ConfigureAwait(false);
                return await CopyStatusToAppLocation(reportPath, destinationPath).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to create report.");
            }

            return false;
        }

        /// <summary>
        /// Resolve the full path of the hub status file for the user
        /// </summary>
        /// <returns></returns>
        private async Task<string> GetUserFolderPathAsync()
        {
            try
            {
                // In system context, the template is not expanded from this process's environment.
                // It is sent over IPC as a custom object tagged ExpandedPath, and the peer's
                // response is taken as the path.
                if (helper.IsSystemContext)
                {

                    var ipcEntity = new IpcEntity
                    {
                        IpcTypes = IpcTypes.CUSTOM_OBJECT,
                        RequestObject = new IpcCustomObject { CustomObjectDetails = new string[2] { "ExpandedPath", hubStatusFilePath } }
                    };

                    var delegatedIpcEntity = await ipcHelper.DelegateToIpcAsync(ipcEntity).ConfigureAwait(false);
                    // A missing IPC response turns into a null or empty string here, which
                    // CopyStatusToAppLocation rejects before copying.
                    return Convert.ToString(delegatedIpcEntity?.Response);
                }

                return Environment.ExpandEnvironmentVariables(hubStatusFilePath);
            }
            catch
            {
                // Only the message is logged, not the exception. The empty return then makes the
                // copy step return false.
                this.logger.LogError("Failed to Get User folder path.");
            }

            return string.Empty;
        }

        /// <summary>
        /// Copy generated report to app location for iframe
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="destinationFilePath"></param>
        /// <returns></returns>
        private async Task<bool> CopyStatusToAppLocation(string sourceFilePath, string destinationFilePath)
        {
            try
            {
                if (string.IsNullOrEmpty(destinationFilePath))
                {
                    this.logger.LogError("Hub status destination filepath is not found");
                    return false;
                }

                // The synchronous file calls run on a thread-pool thread. The reports folder is
                // created when missing, and the copy overwrites, so each request replaces the
                // previous report.
                await Task.Run(() =>
                {
                    string dirPath = this.fileSystemWrapper.GetDirectoryName(destinationFilePath);
                    if (!this.fileSystemWrapper.IsDirectoryExists(dirPath))
                    {
                        this.fileSystemWrapper.CreateDirectory(dirPath);
                    }
                    this.fileSystemWrapper.CopyFile(sourceFilePath, destinationFilePath, true);
                }).ConfigureAwait(false);
                
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to copy report.");
            }

            return false;
        }
    }
}
