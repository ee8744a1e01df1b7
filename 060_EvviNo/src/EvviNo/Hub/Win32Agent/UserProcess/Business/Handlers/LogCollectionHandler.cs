using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Utilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Windows.Forms;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    public class LogCollectionHandler : IIpcHandlerAsync
    {
        private const string LogCollectionToastGroup = "LogCollection";
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ITroubleshoot troubleshoot;
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<LogCollectionHandler> logger;
        private readonly IHelper helper;

        public LogCollectionHandler(IFileSystemWrapper fileSystemWrapper,
            ITroubleshoot troubleshoot,
            IServiceProvider serviceProvider,
            IHelper helper,
            ILogger<LogCollectionHandler> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.troubleshoot = troubleshoot;
            this.serviceProvider = serviceProvider;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Process request to for Toast
        ///This method is called from :
        ///User context asked to collect logs for user context.
        ///Agent UI invokes LogCollecionHandler. This results in UI executing LogCollectionHandler with user UI. 
        ///Hub UI is using File Save dialog to ask user to choose a location. Chosen location is directory in which logs are saved for user
        ///
        /// Another ways of invoking LogCollectionHanle:
        /// Windows Notificaiton. Only future toast are server. This is only valid for device context.
        /// Windows Taskbar - OpenBeaconMessage this method is original context from which we have UI displaying but Service executing this mehtod
        /// McPeakNotification - OpenBeaconMessage - Result in original UI to execute this  method
        /// Task Scheduler - DeviceSampleTask - Service execute very context specific for device
        /// </summary> 
        /// <param name="ipcEntity"></param>
        /// <returns></returns>
        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
        {
            try
            {
                var globalization = new GlobalizationResource();
                var toastHandler = serviceProvider.GetService<ICreateToastHandler>();
                toastHandler.IsGeneralActivation = true;//Notificaton opens Hub
                var collectLogToast = new Toast
                {
                    Header = globalization.GetString("CollectingLogs"),
                    Text = globalization.GetString("IntelligentHubCollectingLogs"),
                    IsPersistenceRequired = false,
                    ClearPreviousNotification = true,
                    Group = LogCollectionHandler.LogCollectionToastGroup
                };
               
                // Windows OS will always replace the toast using the same app ID This is the Microsoft AppUserModelID
                collectLogToast.ApplicationId = "com.lanvaren.windowsprotectionagent";
                toastHandler.CreateLogCollectionNotification(collectLogToast, "");
               
                var zipFileLocation = await CollectLogsAsync(Path.GetTempPath()).ConfigureAwait(false);

                if (!string.IsNullOrEmpty(zipFileLocation))
                {
                    collectLogToast.Header = globalization.GetString("LogCollectionComplete");
                    collectLogToast.Text = globalization.GetString("ClickToViewLogs");

                    toastHandler.CreateLogCollectionNotification(collectLogToast, zipFileLocation);
                }

                return new IpcResponse { Response = bool.TrueString };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed Collect Logs");
                return new IpcResponse { Response = bool.FalseString };
            }
        }

        /// <summary>
        /// Collects Log and saves in specified location
        /// </summary>
        /// <param name="logPath">Log path is optional and if not provided asks user to save the logs using UI</param>
        /// <returns>Path where zip file of logs is saved</returns>
        public async Task<string> CollectLogsAsync(string logPath = null)
        {
            string zipFileCollected = string.Empty;
            try
            {
                //Get file save location from user. This file save location dialog is using UI so this method should executed only in proccess/user context
                var logFileLocation = string.IsNullOrEmpty(logPath) ? GetLogFileLocation() : logPath;
                if (!string.IsNullOrEmpty(logFileLocation))
                {
                    await Task.Run(() =>
                    {
                        //Get zipped location of Log folder
                        var zipFileLocation = troubleshoot.ExtractLogs();

                        if (!string.IsNullOrEmpty(zipFileLocation))
                        {
                            var targetZipFile = Path.Combine(logFileLocation, Path.GetFileName(zipFileLocation));
                            //Copy the file from user ProgramData folder location to location provided by user/path provided by API
                            fileSystemWrapper.CopyFile(zipFileLocation, targetZipFile, true);
                            zipFileCollected = targetZipFile;

                            //Open the folder showing the zip file
                            var awProcess = serviceProvider.GetService<IAwProcess>();
                            var psi = new ProcessStartInfo(System.IO.Path.Combine(helper.GetWindowsDirectoryPath(), "explorer.exe"),
                                "/select, \"" + zipFileCollected + "\"");
                            awProcess.Start(psi);

                            //Delete extracted logs folder
                            var folderPath = fileSystemWrapper.GetDirectoryName(zipFileLocation);
                            fileSystemWrapper.DeleteDirectory(folderPath, recursive: true);
                        }
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Collect Logs.");
            }
            return zipFileCollected;
        }

        /// <summary>
        /// Opens dialog to ask user to provide folder where logs should be saved then runs a task and sends it back to the Agent
        /// This method has to be used in user process context
        /// Toast Message notify to Windows is UI Processes
        /// </summary>
        /// <returns>Path of location where logs are saved</returns>
        public string GetLogFileLocation()
        {
            string logFolderLocation = string.Empty;
            var globalization = new GlobalizationResource();
            var folderBrowserDialog = new FolderBrowserDialog
            {
                Description = globalization.GetString("SelectFolder"),
            };
            Thread logCollectionUiThread = new Thread(() =>
            {
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
                {
                    logFolderLocation = folderBrowserDialog.SelectedPath;
                }
            });
            logCollectionUiThread.SetApartmentState(ApartmentState.STA);
            logCollectionUiThread.Start();
            logCollectionUiThread.Join();
            folderBrowserDialog.Dispose();
            return logFolderLocation;
        }
    }
}
