/*
 * Turns a log-upload status received over IPC into a localized action-center toast. Program
 * registers it as the handler for PushLogNotification requests. The constructor fills a
 * status-to-text map from GlobalizationResource once. ProcessRequestAsync parses the request into
 * a LogProcessorStatusCode, looks up the header and body, and hands the toast to
 * ICreateToastHandler. It answers with bool.TrueString after the toast is handed off, or
 * bool.FalseString when any step throws.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.ProjectResources;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;

namespace JalsaTro
{
  public class PushLogNotificationHandler : IIpcHandlerAsync
  {
    /// <summary>
    /// Every toast from this handler is sent in this group.
    /// </summary>
    private const string LogCollectionToastGroup = "LogCollection";

    private readonly IServiceProvider serviceProvider;
    private readonly ILogger<PushLogNotificationHandler> logger;

    private GlobalizationResource globalizationResource;
    /// <summary>
    /// Status code to (header, body) text, filled once per instance by InitMessageMapper.
    /// </summary>
    private Dictionary<LogProcessorStatusCode, (string, string)> notificationMessageMapper;
    public PushLogNotificationHandler(IServiceProvider serviceProvider, ILogger<PushLogNotificationHandler> logger)
    {
      this.serviceProvider = serviceProvider;
      this.logger = logger;
      InitMessageMapper();
    }
      
    /// <summary>
    /// Display notification on upload log status
    /// </summary>
    public Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
    {
      try
      {
        logger.LogInformation("PushLog notification");
        // Enum.TryParse accepts a member name or a number, so "SuccessCode" and its numeric value
        // parse alike. A failed parse gives 0; if 0 or a parsed number is not a key of the map,
        // the lookup below throws and the request is answered with FalseString. A null
        // RequestObject also throws and ends in the catch.
        var httpLogProcessorStatusCode = Enum.TryParse(ipcEntity.RequestObject.ToString(), out LogProcessorStatusCode parsedprocessStatusCode) ? parsedprocessStatusCode : 0;

        // GetService returns null when nothing is registered, and the next line then throws into
        // the catch.
        var toastNotificationHandler = serviceProvider.GetService<ICreateToastHandler>();
        toastNotificationHandler.IsGeneralActivation = true;
        var toast = new Toast
        {
          Header = notificationMessageMapper[httpLogProcessorStatusCode].Item1,
          Text = notificationMessageMapper[httpLogProcessorStatusCode].Item2,
          IsPersistenceRequired = false,
          ClearPreviousNotification = true,
          Group = LogCollectionToastGroup,
          ApplicationId = "com.lanvaren.windowsprotectionagent",
          ProgressBarText = httpLogProcessorStatusCode == LogProcessorStatusCode.LogUploadStarted ? globalizationResource.GetString("IntelligentHubUploadLargeLogs") : string.Empty
        };
        toastNotificationHandler.CreateActionCenterNotification(toast);
        return Task.FromResult(new IpcResponse
        {
          Response = bool.TrueString
        });
      }
      catch (Exception ex)
      {
        logger.LogError(ex, "Failed to push logs");
        return Task.FromResult(new IpcResponse
        {
          Response = bool.FalseString
        });
      }
    }

    /// <summary>
    /// Strings are fetched when the map is built, so later resource changes are not seen by this
    /// instance. Several failure codes share one header and body: for example, Forbidden and
    /// BadRequest both map to ("UploadLogsFailed", "IntelligentHubUploadLogsFailure"). Only the two
    /// size codes get their own body text.
    /// </summary>
    private void InitMessageMapper()
    {
      globalizationResource = new GlobalizationResource();
      notificationMessageMapper = new Dictionary<LogProcessorStatusCode, (string, string)>
      {
        { LogProcessorStatusCode.LogUploadStarted, (globalizationResource.GetString("UploadLogs"), globalizationResource.GetString("IntelligentHubPushingLogsStart"))},
        { LogProcessorStatusCode.SuccessCode, (globalizationResource.GetString("UploadLogsCompleted"), globalizationResource.GetString("IntelligentHubUploadLogsSuccess"))},
        { LogProcessorStatusCode.FailedCode, (globalizationResource.GetString("UploadLogsFailed"), globalizationResource.GetString("IntelligentHubUploadLogsFailure"))},
        { LogProcessorStatusCode.LogUploadMaxSize, (globalizationResource.GetString("UploadLogsFailed"), globalizationResource.GetString("IntelligentHubUploadLogsFileSizeError"))},
        { LogProcessorStatusCode.LogFileMaxSize, (globalizationResource.GetString("UploadLogsFailed"), globalizationResource.GetString("IntelligentHubUploadLogsInsufficientStorageError"))},
        { LogProcessorStatusCode.UnprocessableEntity, (globalizationResource.GetString("UploadLogsFailed"), globalizationResource.GetString("IntelligentHubUploadLogsFailure"))},
        { LogProcessorStatusCode.PreconditionFailed, (globalizationResource.GetString("UploadLogsFailed"), globalizationResource.GetString("IntelligentHubUploadLogsFailure"))},
        { LogProcessorStatusCode.Forbidden, (globalizationResource.GetString("UploadLogsFailed"), globalizationResource.GetString("IntelligentHubUploadLogsFailure"))},
        { LogProcessorStatusCode.Unauthorized, (globalizationResource.GetString("UploadLogsFailed"), globalizationResource.GetString("IntelligentHubUploadLogsFailure"))},
        { LogProcessorStatusCode.BadRequest, (globalizationResource.GetString("UploadLogsFailed"), globalizationResource.GetString("IntelligentHubUploadLogsFailure"))}
      };
    }
  }
}
