/*
 * Polls the DRANERIO server in a loop and turns the commands it sends back into local actions.
 * ProcessRequestAsync spaces calls at least one second apart and gets each reply from
 * PostRequestSynchornusAsync. It parses the reply, drops blank and repeated commands, and passes
 * the rest in receive order to HandlePayloadAsync. That method either starts the command processor
 * hidden or forwards an IPC request to the system process. Server and port come from agent
 * settings and are cached on the instance once a server is known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;
using Core.Business;
using VELVEREN.Win32.Unified.Handlers;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity.Ipc;
using System.IO;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DRANERIO;
using System.Diagnostics;
using EvviNo.Hub.Common.Extensions;

namespace VELVEREN.Win32.AWACMClient
{
    public class DranerioClientHandler
    {
        private readonly IHelper helper;
        private readonly IIpcHelper ipcHelper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly Core.Business.IAgentSettingBusiness agentSettingBusiness;
        private readonly IRestClient restClient;
        private readonly ILogger<DranerioClientHandler> logger;
        /// <summary>
        /// Null until a lookup returns a non-null Server; after that it is reused for the life of
        /// this instance.
        /// </summary>
        private DranerioSettings dranerioSettings;

        public DranerioClientHandler(IHelper helper, IIpcHelper ipcHelper, IUnifiedHandler unifiedHandler, Core.Business.IAgentSettingBusiness agentSettingBusiness, IRestClient restClient, ILogger<DranerioClientHandler> logger)
        {
            Storage.Common.Enforce.NotNull(helper, nameof(helper));
            Storage.Common.Enforce.NotNull(ipcHelper, nameof(ipcHelper));
            Storage.Common.Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            Storage.Common.Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Storage.Common.Enforce.NotNull(restClient, nameof(restClient));
            Storage.Common.Enforce.NotNull(logger, nameof(logger));

            this.helper = helper;
            this.ipcHelper = ipcHelper;
            this.unifiedHandler = unifiedHandler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.restClient = restClient;
            this.logger = logger;
            // Allows a single POST to wait up to eight minutes for the server's reply before the
            // rest client gives up. The request body asks for a synchronous answer.
            restClient.SetTimeout(TimeSpan.FromMinutes(8));
        }

        public async Task<DranerioSettings> GetDranerioSettingsAsync()
        {
            //Cache value in this process as it won't be changed during runtime
            if (dranerioSettings != null)
                return dranerioSettings;
            // A failed lookup yields a fresh DranerioSettings rather than throwing. Such a result,
            // or one with no server configured, is returned but not cached, so the next call
            // queries the database again.
            var settings = await GetDranerioSettingsFromDBAsync().ConfigureAwait(false);
            if (settings.Server != null)
                dranerioSettings = settings;
            return settings;
        }

#pragma warning disable CA1308 // Normalize strings to uppercase
        /// <summary>
        /// Writes two upper-case hex digits per byte, so { 0x0A, 0xFF } becomes "0AFF". A null or
        /// empty array gives an empty string rather than throwing.
        /// </summary>
        public static string ByteArrayToHexString(byte[] byteArray)
        {
            if (byteArray == null || byteArray.Length == 0)
                return string.Empty;

            var hex = new StringBuilder(byteArray.Length * 2);
            foreach (byte b in byteArray)
            {
                hex.AppendFormat("{0:X2}", b);
            }
            return hex.ToString();
        }
#pragma warning restore CA1308 // Normalize strings to uppercase

        /// <summary>
        /// Hashes the UTF-8 bytes of the input and returns 64 upper-case hex characters.
        /// </summary>
        public static string CalculateSha256Hash(string input)
        {
            using (var sha256 = SHA256.Create())
            {
                var hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(input));
                return ByteArrayToHexString(hashBytes);
            }
        }

        /// <summary>
        /// Same as the SHA-256 variant but with SHA-1, giving 20 bytes and 40 hex characters; this
        /// form is used for the session id.
        /// </summary>
        public static string CalculateSha1Hash(string input)
        {
            using (var sha256 = SHA1.Create())
            {
                var hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(input));
                return ByteArrayToHexString(hashBytes);
            }
        }

        /// <summary>
        /// Runs until a JSON parse error or three counted failures. An empty reply only loops
        /// again. Its caller in Program treats the return as the end of the process.
        /// </summary>
        public async Task ProcessRequestAsync()
        {
            int retryCount = 0;
            var sinceLastCall = new Stopwatch();
            sinceLastCall.Start();

            while (true)
            {
                string response = string.Empty;
                try
                {
                    //Avoid going too fast if a query fails
                    int toWait = 1000 - (int)sinceLastCall.Elapsed.TotalMilliseconds;
                    // Measures from the start of the previous call. If that call took 300 ms, this
                    // waits 700 ms; if it took eight minutes, it does not wait.
                    if (toWait > 0)
                    {
                        await Task.Delay(toWait).ConfigureAwait(false);
                    }

                    //Start timer
                    sinceLastCall.Restart();

                    response = await PostRequestSynchornusAsync().ConfigureAwait(false);

                    // PostRequestSynchornusAsync turns HTTP failures and its own exceptions into
                    // an empty string. Such rounds go straight to the next call and do not touch
                    // retryCount.
                    if (string.IsNullOrWhiteSpace(response))
                    {
                        continue;
                    }

                    DranerioResponseEntity handleResponse = DranerioResponseParser.Deserialize(response);

                    if (handleResponse?.Messages == null || handleResponse.Messages.Length == 0)
                    {
                        logger.LogDebug("Response has either no message or any commands to process: {Response}", response);
                        continue;
                    }

                    // Messages with a missing or blank command are dropped. The rest are ordered
                    // oldest first, and a missing ReceiveDate sorts ahead of every dated message.
                    var filteredMessages = handleResponse.Messages
                        .Where(msg => msg?.Payload?.Command != null && !string.IsNullOrWhiteSpace(msg.Payload.Command))
                        .OrderBy(m => m.ReceiveDate ?? DateTimeOffset.MinValue)
                        .ToList();

                    if (filteredMessages.Count == 0)
                    {
                        logger.LogDebug("Response has no filtered message to process: {Response}", response);
                        continue;
                    }

                    logger.LogDebug("Response: {Resp}", response);

                    // Case-insensitive, so "SYNC:" and "sync:" count as the same command within
                    // one response. The set is rebuilt for every response, so repeats across
                    // responses still run.
                    var processedCommands = new HashSet<string>(StringComparer.OrdinalIgnoreCase);


                    foreach (var message in filteredMessages)
                    {
                        var command = message.Payload.Command;
                        var additionalData = message.Payload.AdditionalNotificationData ?? string.Empty;
                        // The key pairs the command with its data. Two SENSOR_SYNC messages with
                        // different sensor lists both run, while a second plain SYNC (empty data)
                        // is skipped.
                        var commandKey = command + ":" + additionalData;
                        if (!processedCommands.Add(commandKey))
                        {
                            if (command.Equals("SENSOR_SYNC", StringComparison.OrdinalIgnoreCase))
                                this.logger.LogDebug("Skipping duplicate command in the same response: {Command} with data {AdditionalData}", command, additionalData);
                            else
                                this.logger.LogDebug("Skipping duplicate command in the same response: {Command}", command);
                            continue;
                        }
                        await HandlePayloadAsync(message).ConfigureAwait(false);
                    }

                    logger.LogDebug("Finished processing DRANERIO response.");
                    // Only a fully processed response resets the counter, so the three failures
                    // need not be consecutive rounds.
                    retryCount = 0;
                }
                catch (JsonException e)
                {
                    logger.LogError(e, "Error : {Message} from response - {Response} from DRANERIO server {Server}", e.Message, response, (await GetDranerioSettingsAsync().ConfigureAwait(false)).Server);
                    // A malformed body stops the loop entirely instead of retrying. The log
                    // fetches settings again, which normally returns the cached value.
                    return;
                }
                catch (Exception ex)
                {
                    retryCount += 1;
                    // Counts exceptions from parsing or command handling. The third one since the
                    // last successful response ends the loop.
                    if (retryCount == 3)
                    {
                        logger.LogError(ex, "Failed to connect to DRANERIO Server after {RetryCount} attempts.", retryCount);
                        break;
                    }
                }
            }
        }

        public async Task<string> PostRequestSynchornusAsync()
        {
            try
            {
                var deviceUdid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
                // The UDID is trimmed and upper-cased before the fixed upper-cased suffix is
                // appended. The same device therefore always gets the same 40-character session
                // id.
                string dranerioSessionId = CalculateSha1Hash(deviceUdid.Trim().ToUpperInvariant() + "<DRANERIO_SESSION_KEY>".ToUpperInvariant());
                var config = await GetDranerioSettingsAsync().ConfigureAwait(false);
                var requestUriString = $"{config.ServerPostUrl}?awcmsessionid={dranerioSessionId}";

                // A new id per POST, sent in the x-hub-requestid header and logged with its Pid so
                // one request can be matched across logs.
                var requestId = EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.ObjectId.GenerateNewId();
                string requestIdString = requestId.ToString();
                var headers = new Dictionary<string, string>
                {
                    ["Cookie"] = "awcmsessionid=" + dranerioSessionId,
                    ["x-hub-requestid"] = requestIdString,
                };
                var requestMessage = GetDranerioRequest(deviceUdid);
                byte[] requestMessagePayload = System.Text.Encoding.UTF8.GetBytes(requestMessage);

                logger.LogDebug("Sending Post DRANERIO Server Url = {requestUriString}", requestUriString);
                logger.LogDebug("Post requestId = {requestId}, processId: {requestPid}, message = {dranerioRequest}", requestIdString, requestId.Pid, requestMessage);

                // Uses pinned SSL plus certificate authentication. The response is disposed when
                // this block ends, after the body has been read.
                using (HttpResponseMessage httpResponse = await restClient.PostAsByteArrayAsync(requestUriString, requestMessagePayload, null, headers, AuthenticationLevel.PinnedSslAndCertificateAuthentication).ConfigureAwait(false))
                {
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        using (Stream responseStream = await httpResponse.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            using (StreamReader reader = new StreamReader(responseStream))
                            {
                                return await reader.ReadToEndAsync().ConfigureAwait(false);
                            }
                        }
                    }
                    else
                    {
                        // A non-success status is logged and falls through to the empty-string
                        // return at the end.
                        logger.LogError("Failed to get response from server - {status}", httpResponse.StatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from fetching the UDID, loading settings or sending, so callers
                // never see an exception from this method.
                logger.LogError(ex, "Failed to get response from server");
            }
            return string.Empty;
        }
        private async Task HandlePayloadAsync(MessageEntity message)
        {
            var dranerioCommand = message.Payload.Command;
            // Matching is exact and case-sensitive, unlike the duplicate check, so "sync" would
            // fall to the default branch.
            switch (dranerioCommand)
            {
                case "SYNC":
                    logger.LogInformation("DRANERIO Client received a SYNC request from the server.");
                    StartProcessHidden(helper.GetCommandProcesserPath());
                    break;
                case "DSM_SYNC":
                    logger.LogInformation("DRANERIO Client received a DSM_SYNC request from the server.");
                    await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity { IpcTypes = IpcTypes.TriggerDsm, RequestObject = SyncSource.DRANERIO.ToString() }).ConfigureAwait(false);
                    break;
                case "DM_SYNC":
                    logger.LogInformation("DRANERIO Client received a DM_SYNC request from the server.");
                    await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity { IpcTypes = IpcTypes.TriggerDeviceSyncStarted, RequestObject = SyncSource.DRANERIO.ToString() }).ConfigureAwait(false);
                    break;
                case "SENSOR_SYNC":
                    logger.LogInformation("DRANERIO Client received a SENSOR_SYNC request from the server.");
                    // Passed through unchanged as the IPC request object; an absent value becomes
                    // an empty string.
                    var sensorUuids = (message.Payload.AdditionalNotificationData ?? string.Empty);
                    logger.LogDebug("Sensor UUIDs to execute: {SensorUuids}", sensorUuids);
                    await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity { IpcTypes = IpcTypes.TriggerSensorSync, RequestObject = sensorUuids }).ConfigureAwait(false);
                    break;
                default:
                    logger.LogDebug("Unrecognized command received: {PayloadCommand}", dranerioCommand);
                    break;
            }
        }
        /// <summary>
        /// Launches the executable with no window. Start failures are logged and swallowed.
        /// Disposing the Process object afterwards releases this side's handle without waiting for
        /// the child.
        /// </summary>
        private static void StartProcessHidden(string executablePath)
        {
            Process process = new Process();
            try
            {
                process.StartInfo.FileName = executablePath;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.RedirectStandardError = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = false;
                process.Start();
                EvviNo.Hub.Logging.Log.Logger.LogInformation("Command Processor successfully started.");
            }
            catch (Exception exception)
            {
                EvviNo.Hub.Logging.Log.Logger.LogError("{Method} {Exception}", nameof(StartProcessHidden), exception);
            }
            finally
            {
                process.Dispose();
            }
        }

        private string GetDranerioRequest(string deviceUid)
        {
            // SenderType carries the device UDID and SenderUuid is left empty. A new Id per call
            // makes each request body distinct.
            var requestBody = new
            {
                Id = Guid.NewGuid(),    // Keeping this unique per request.
                Version = 1,
                SenderType = deviceUid,
                SenderUuid = "",
                Synchronous = true,
                RequestTimeout = 0,
                Interval = 0
            };

            string jsonString = JsonConvert.SerializeObject(requestBody, Formatting.Indented);

            return jsonString;
        }

        private async Task<DranerioSettings> GetDranerioSettingsFromDBAsync()
        {
            try
            {
                logger.LogDebug("Fetching Dranerio Settings from DB.");
                var dranerioSettings = new DranerioSettings
                {
                    Server = await agentSettingBusiness.GetSettingAsync("DRANERIOClient.ACMServer", null).ConfigureAwait(false),
                    Port = await agentSettingBusiness.GetSettingAsync("DRANERIOClient.ACMPort", default(int)).ConfigureAwait(false),
                    UseSsl = true
                };
                return dranerioSettings;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get Dranerio settings from DB.");
            }
            return new DranerioSettings();
        }
    }
}
