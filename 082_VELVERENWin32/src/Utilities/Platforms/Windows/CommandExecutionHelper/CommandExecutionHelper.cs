/*
 * Sends HMAC-signed GET and POST requests through AwWebClient and turns each outcome into a
 * string: the response body, decrypted when the server marks it encrypted, or a status word such
 * as "Unauthorized", "BadRequest", "InternalServerError", "HttpError" or "Forbidden::" plus the
 * server date. HmacGetAsync and HmacPostAsync both go through HmacHttpCallAsync, and a 403 goes to
 * HandleForbiddenErrorAsync, which may retry once using the server's clock. A response's
 * x-aw-version header is compared with the stored server version, and a newer version triggers a
 * refetch of agent settings, either through the settings handler or by parsing settings XML into
 * registry values. DeviceSensorPostAsync is a separate POST that reports the status and server
 * date instead of a body.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Time;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.CommandExecutionHelper
{
    [ExcludeFromCodeCoverage]
    public class CommandExecutionHelper : ICommandExecutionHelper
    {
        private readonly IHelper helper;
        private readonly ICommandManager commandManager;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IAgentSettingsHandler agentSettingsHandler;
        private readonly IRegistryManager registryManager;
        private readonly ILogger<CommandExecutionHelper> logger;

        public CommandExecutionHelper(
            IHelper helper,
            ICommandManager commandManager,
            IAgentSettingBusiness agentSettingBusiness,
            IAgentSettingsHandler agentSettingsHandler,
            IRegistryManager registryManager,
            ILogger<CommandExecutionHelper> logger)
        {
            this.helper = helper;
            this.commandManager = commandManager;
            this.agentSettingBusiness = agentSettingBusiness;
            this.agentSettingsHandler = agentSettingsHandler;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Passes an empty body and DateTime.MinValue. The MinValue marks that no server date has
        /// been tried yet, so a 403 can still lead to one retry.
        /// </summary>
        public async Task<string> HmacGetAsync(
            string getUrl,
            string udid,
            string hmac,
            string bundleId,
            string lanvaRenAuthToken = "",
            bool canAddRequestBodyToSignature = true,
            bool popNotificationForForbiddenResponse = false)
        {
            return await
            HmacHttpCallAsync(
                HttpMethod.Get,
                    getUrl,
                    udid,
                    Array.Empty<byte>(),
                    hmac,
                    bundleId,
                    DateTime.MinValue,
                    lanvaRenAuthToken,
                    canAddRequestBodyToSignature,
                    popNotificationForForbiddenResponse)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Same path as the GET wrapper, except that the body bytes are written to the request
        /// stream and can be part of the signature when canAddRequestBodyToSignature is true.
        /// </summary>
        public async Task<string> HmacPostAsync(
            string postUrl,
            string udid,
            byte[] contentBytes,
            string hmac,
            string bundleId,
            string lanvaRenAuthToken = "",
            bool canAddRequestBodyToSignature = true,
            bool popNotificationForForbiddenResponse = false)
        {
            return await
                HmacHttpCallAsync(
                    HttpMethod.Post,
                    postUrl,
                    udid,
                    contentBytes,
                    hmac,
                    bundleId,
                    DateTime.MinValue,
                    lanvaRenAuthToken,
                    canAddRequestBodyToSignature,
                    popNotificationForForbiddenResponse)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Posts sensor data and returns the HTTP status plus the server's Date header instead of a
        /// body. Unlike HmacHttpCallAsync it never retries on 403, and the caller supplies the
        /// server time to sign with. Returns null when the request fails without an HTTP response,
        /// or with an exception other than WebException.
        /// </summary>
        public async Task<DeviceSensorResponseWrapper> DeviceSensorPostAsync(
            string postUrl,
            string udid,
            byte[] contentBytes,
            string hmac,
            string bundleId,
            DateTime serverDateTime,
            string lanvaRenAuthToken = "",
            bool canAddRequestBodyToSignature = true)
        {
            try
            {
                // The hmac string is handed to AwWebClient as UTF-8 bytes.
                byte[] headerBytes = Encoding.UTF8.GetBytes(hmac);
                AwWebClient webclient = new(
                    new Uri(postUrl),
                    "POST",
                    udid,
                    headerBytes,
                    "application/json",
                    contentBytes,
                    bundleId,
                    serverDateTime,
                    Log.CreateLogger<AwWebClient>(),
                    lanvaRenAuthToken: lanvaRenAuthToken,
                    canAddRequestBodyToSignature);

                using (Stream dataStream = await webclient.GetRequestStreamAsync().ConfigureAwait(false))
                {
                    await dataStream.WriteAsync(contentBytes, 0, contentBytes.Length).ConfigureAwait(false);

                    WebResponse response = await webclient.GetResponseAsync().ConfigureAwait(false);
                    using (HttpWebResponse httpWebResponse = response as HttpWebResponse)
                    {
                        // If the Date header is missing or can't be parsed, TryParse leaves
                        // dateValue at DateTime.MinValue, and the wrapper carries that value.
                        _ = DateTime.TryParse(httpWebResponse.Headers.Get("Date"), out DateTime dateValue);

                        try
                        {
                            // A failure while handling the version header is logged by the catch
                            // below, which still returns the status and date, so a settings
                            // refresh problem doesn't turn a completed post into a failure.
                            if (httpWebResponse.Headers["x-aw-version"] != null && httpWebResponse.Headers["x-aw-version"].Length > 0)
                            {
                                string serverVersion = httpWebResponse.Headers["x-aw-version"];
                                await StoreServerVersionAndHandleServerUpgradeAsync(serverVersion).ConfigureAwait(false);
                            }

                            return new DeviceSensorResponseWrapper
                            {
                                HttpStatusCode = httpWebResponse.StatusCode,
                                DateTime = dateValue
                            };
                        }
                        catch (Exception exp)
                        {
                            logger.LogError(exp, "Header value : {version}", httpWebResponse.Headers["x-aw-version"]);
                            return new DeviceSensorResponseWrapper
                            {
                                HttpStatusCode = httpWebResponse.StatusCode,
                                DateTime = dateValue
                            };
                        }
                    }
                }
            }
            catch (WebException webEx)
            {
                // When the request fails with an HTTP response attached, its status and Date
                // header are returned in the same wrapper as a success, so the caller sees the
                // real status code.
                if (webEx.Response is HttpWebResponse response)
                {
                    logger.LogError(webEx, "Device Sensor post failed. Status: {httpStatus}", response.StatusCode);

                    DateTime.TryParse(response.Headers.Get("Date"), out DateTime dateValue);

                    return new DeviceSensorResponseWrapper
                    {
                        HttpStatusCode = response.StatusCode,
                        DateTime = dateValue
                    };
                }

                // No HTTP response came back at all, for example a connection failure, and null
                // tells the caller nothing was received.
                logger.LogError(webEx, "DeviceSensorPostAsync exception");
                return null;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "DeviceSensorPostAsync exception");
                return null;
            }
        }

        /// <summary>
        /// Reads the version stored under the "ServerVersion" setting. Only a strictly newer server
        /// version triggers a settings refresh, and when nothing was stored yet no refresh happens.
        /// The new version is stored after the refresh; if the refresh throws, the method ends
        /// before storing it.
        /// </summary>
        public async Task StoreServerVersionAndHandleServerUpgradeAsync(string serverVersion)
        {
            var oldServerVersion = await agentSettingBusiness.GetSettingsAsync("ServerVersion").ConfigureAwait(false);

            if (oldServerVersion != null && IsServerUpgrade(serverVersion, oldServerVersion.Value))
            {
                logger.LogDebug("Server Upgrade Detected. Fetching Agent Settings.");

                // When helper.OmadmEnrolled is true, all settings are fetched through the settings
                // endpoint handler. Otherwise the GlobalApp settings XML is fetched and written
                // into the registry here.
                if (helper.OmadmEnrolled)
                {
                    await agentSettingsHandler.FetchAndSaveAllAgentSettingsSettingsEndPointAsync()
                        .ConfigureAwait(false);
                }
                else
                {
                    var xmlString = await agentSettingsHandler
                        .GetSettingsEndPointResponseAsync(SettingsEndpointConfigEnum.GlobalApp)
                        .ConfigureAwait(false);

                    // The bool result of WriteToRegistryAsync is not checked here; its failures
                    // are only logged.
                    await WriteToRegistryAsync(xmlString);
                }
            }

            await helper.StoreServerVersionAsync(serverVersion).ConfigureAwait(false);
        }

        /// <summary>
        /// Parses the settings XML and writes each prop as a value under HKLM in the 64-bit
        /// registry view. A failing value only skips that one setting. The method returns false
        /// only when parsing or opening the base key throws, for example on malformed XML or a
        /// document with no /lanvaren/hive node.
        /// </summary>
        public async Task<bool> WriteToRegistryAsync(string xmlValue)
        {
            try
            {
                //Write each setting to registry
                var rcsRegisterData = await PopulateAgentSettingsAsync(xmlValue);
                var lm = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

                foreach (var setting in rcsRegisterData.Settings)
                {
                    try
                    {
                        var key = registryManager.CreateSubKey(lm, setting.RegistryPath, true);
                        // A DataType of "number", in any letter case, maps to DWord and every
                        // other type maps to String. For example, type="Number" becomes DWord and
                        // type="bool" becomes String.
                        var type = String.Compare(setting.DataType, "number", StringComparison.OrdinalIgnoreCase) == 0 ? RegistryValueKind.DWord : RegistryValueKind.String;
                        registryManager.SetValue(key, setting.Name, setting.Value, type);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Exception");
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return false;
            }
        }

        private async Task<AgentSettings> PopulateAgentSettingsAsync(string xmlSettings)
        {
            AgentSettings rcsAgentSettings = new AgentSettings();

            var arraySettings = new System.Collections.ArrayList();
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xmlSettings);
            var keyList = xmlDocument.SelectSingleNode("/lanvaren/hive").SelectNodes("key");

            if (keyList != null)
            {
                foreach (XmlNode keyNode in keyList)
                {
                    string registryPath = keyNode.Attributes["name"].Value;

                    XmlNodeList propNodeList = keyNode.SelectNodes("prop");
                    if (propNodeList != null)
                    {
                        await GetSettingsAsync(propNodeList, registryPath, arraySettings).ConfigureAwait(false);
                    }
                }
            }

            // ToArray with the element type gives a typed Settings[]. With no props it is an empty
            // array, so the registry loop writes nothing.
            rcsAgentSettings.Settings = (Settings[])arraySettings.ToArray(typeof(Settings));

            return rcsAgentSettings;
        }

        /// <summary>
        /// Adds one Settings entry per prop to the shared list, skipping the AuthenticationToken
        /// prop. Every prop needs type, name and value attributes; if one is missing the indexer
        /// returns null and reading Value throws.
        /// </summary>
        private async Task GetSettingsAsync(
            XmlNodeList propNodeList,
            string registryPath,
            System.Collections.ArrayList settingsArray)
        {
            foreach (XmlNode propNode in propNodeList)
            {
                string type = propNode.Attributes["type"].Value;
                string name = propNode.Attributes["name"].Value;
                string value = propNode.Attributes["value"].Value;

                Settings rcsSetting;
                // The AuthenticationToken prop, matched ignoring case, is saved to the agent
                // settings store as HMacAuthenticationToken and is never written to the registry.
                // If saving fails, the error is logged and the token is skipped.
                if (String.Compare(name, "AuthenticationToken", true) == 0)
                {
                    try
                    {
                        await agentSettingBusiness.SaveAgentSettingAsync(
                                new AgentSettingModel
                                {
                                    Key = "HMacAuthenticationToken",
                                    Value = value
                                })
                            .ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Unable to update Agent Settings in DB.");
                    }
                    continue;
                }
                
                rcsSetting = new Settings {RegistryPath = registryPath, DataType = type, Name = name, Value = value};
                settingsArray.Add(rcsSetting);
            }
        }

        /// <summary>
        /// Valid versions are compared field by field, so 22.10.0 against 22.9.0 is an upgrade even
        /// though "22.10.0" sorts before "22.9.0" as text. If either side doesn't parse as a
        /// Version, ordinal string order decides instead: a new string that sorts after the old one
        /// counts as an upgrade, and an equal or earlier one does not.
        /// </summary>
        private bool IsServerUpgrade(string serverVersion, string oldServerVersion)
        {
            if (Version.TryParse(serverVersion, out Version newVersion) && Version.TryParse(oldServerVersion, out Version previousVersion))
            {
                return newVersion > previousVersion;
            }

            if (string.CompareOrdinal(serverVersion, oldServerVersion) < 0)
            {
                return false;
            }
            
            if (string.CompareOrdinal(oldServerVersion, serverVersion) == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether a 403 can be retried with the server's clock. It returns "Forbidden::"
        /// plus the Date header when the date handler rejects that header, when the header is
        /// blank, when a server time was already used, or when the date can't be parsed. Otherwise
        /// it repeats the same call once, signed with the server time converted to UTC.
        /// </summary>
        private async Task<string> HandleForbiddenErrorAsync(
            HttpWebResponse response,
            string postUrl,
            string udid,
            byte[] contentBytes,
            string hmac,
            string bundleId,
            DateTime serverDateTime,
            string lanvaRenAuthToken = "",
            bool canAddRequestBodyToSignature = true,
            bool popNotificationForForbiddenResponse = false)
        {
            try
            {
                string serverDate = response.Headers.Get("Date");

                IHandleDateTime time = ServiceProviderHandle.ServiceProvider.GetService<IHandleDateTime>();
                
                if (!time.ValidateForbiddenErrorFromDateTime(serverDate))
                {
                    return "Forbidden::" + serverDate;
                }
                
                // A serverDateTime other than MinValue means this call is already the retry, so a
                // second 403 is returned instead of looping.
                if (string.IsNullOrWhiteSpace(serverDate) || serverDateTime != DateTime.MinValue)
                {
                    return "Forbidden::" + serverDate;
                }

                // A failed parse leaves serverDateTime at MinValue, which the next check catches.
                DateTime.TryParse(serverDate, out serverDateTime);

                if (serverDateTime == DateTime.MinValue)
                {
                    return "Forbidden::" + serverDate;
                }

                if (popNotificationForForbiddenResponse)
                {
                    await time.HandleForbiddenErrorAsync(serverDate).ConfigureAwait(false);
                }
                serverDateTime = serverDateTime.ToUniversalTime();

                logger.LogDebug(
                    "HTTP call failed with 403. Attempting with server date time : {time}",
                    serverDateTime);

                // The retry passes false for the notification flag, so the notification is shown
                // at most once per chain. It uses the original request's method, so a GET is
                // retried as a GET.
                return await HmacHttpCallAsync(
                    new HttpMethod(response.Method),
                    postUrl,
                    udid,
                    contentBytes,
                    hmac,
                    bundleId,
                    serverDateTime,
                    lanvaRenAuthToken: lanvaRenAuthToken,
                    canAddRequestBodyToSignature,
                    popNotificationForForbiddenResponse
                    : false).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any failure while handling the 403 or during the retry collapses to the plain
                // "Forbidden" result.
                logger.LogError(ex, "HandleForbiddenErrorAsync exception");
                return "Forbidden";
            }
        }

        /// <summary>
        /// Returns the response body on success, or a status word otherwise, and callers must tell
        /// the two apart by value. Methods other than GET and POST throw NotImplementedException
        /// before the try block, so that exception reaches the caller instead of becoming
        /// "HttpError".
        /// </summary>
        private async Task<string> HmacHttpCallAsync(
            HttpMethod method,
            string url,
            string udid,
            byte[] contentBytes,
            string hmac,
            string bundleId,
            DateTime serverDateTime,
            string lanvaRenAuthToken = "",
            bool canAddRequestBodyToSignature = true,
            bool popNotificationForForbiddenResponse = false)
        {
            if (method != HttpMethod.Post && method != HttpMethod.Get)
            {
                throw new NotImplementedException($"Hmac call for method {method} is not supported");
            }

            try
            {
                byte[] headerBytes = Encoding.UTF8.GetBytes(hmac);
                AwWebClient webclient = new(
                    new Uri(url),
                    method.ToString(),
                    udid,
                    headerBytes,
                    "application/json",
                    contentBytes,
                    bundleId,
                    serverDateTime,
                    Log.CreateLogger<AwWebClient>(),
                    lanvaRenAuthToken: lanvaRenAuthToken,
                    canAddRequestBodyToSignature);

                // GET sends no body, so only POST opens and writes the request stream.
                if (method != HttpMethod.Get)
                {
                    using (Stream dataStream = await webclient.GetRequestStreamAsync().ConfigureAwait(false))
                    {
                        await dataStream.WriteAsync(contentBytes, 0, contentBytes.Length).ConfigureAwait(false);
                    }
                }

                WebResponse response = await webclient.GetResponseAsync().ConfigureAwait(false);
                using (HttpWebResponse httpWebResponse = response as HttpWebResponse)
                {
                    // A 401 that comes back as a normal response, rather than as a WebException,
                    // gives the same "Unauthorized" result as the 401 branch below.
                    if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        HttpStatusCode status = HttpStatusCode.Unauthorized;
                        return status.ToString();
                    }

                    // The overload catches and logs its own errors, so a settings refresh failure
                    // still lets the body be returned.
                    await StoreServerVersionAndHandleServerUpgradeAsync(httpWebResponse).ConfigureAwait(false);

                    return await GetProfileXmlAsync(hmac, httpWebResponse);
                }
            }
            catch (WebException wex)
            {
                // This is null when the failure carried no HTTP response, for example a timeout.
                // The switch is then skipped and the result is "HttpError".
                HttpStatusCode? httpStatus = (wex.Response as HttpWebResponse)?.StatusCode;
                logger.LogError(wex, "Error while executing API : {method} {url} Status : {statusCode}", method, url, httpStatus);

                if (httpStatus.HasValue)
                {
                    switch (httpStatus)
                    {
                        // 402 and any status not listed here fall through to the generic
                        // "HttpError" result.
                        case HttpStatusCode.PaymentRequired:
                            break;
                        case HttpStatusCode.Forbidden:
                            return await
                                HandleForbiddenErrorAsync(
                                    wex.Response as HttpWebResponse,
                                    url,
                                    udid,
                                    contentBytes,
                                    hmac,
                                    bundleId,
                                    serverDateTime,
                                    lanvaRenAuthToken,
                                    canAddRequestBodyToSignature,
                                    popNotificationForForbiddenResponse)
                                .ConfigureAwait(false);
                        case HttpStatusCode.BadRequest:
                            logger.LogError("HTTP call failed with 400 bad request");
                            return HttpStatusCode.BadRequest.ToString();
                        case HttpStatusCode.Unauthorized:
                            logger.LogError("HTTP call failed with 401 Unauthorized.");
                            return "Unauthorized".ToString();
                        case HttpStatusCode.InternalServerError:
                            logger.LogError("HTTP call failed with 500 InternalServerError.");
                            return "InternalServerError".ToString();
                        default:
                            break;
                    }
                }

                logger.LogError(wex, "Exception");
                return "HttpError";
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "HmacHttpCall exception.");
                return "HttpError";
            }
        }

        /// <summary>
        /// Any exception from reading the header or refreshing settings is logged here, so it can't
        /// fail the HTTP call that received the response.
        /// </summary>
        private async Task StoreServerVersionAndHandleServerUpgradeAsync(HttpWebResponse httpWebResponse)
        {
            try
            {
                if (httpWebResponse != null && httpWebResponse.Headers["x-aw-version"] != null && httpWebResponse.Headers["x-aw-version"].Length > 0)
                {
                    string serverVersion = httpWebResponse.Headers["x-aw-version"];
                    await StoreServerVersionAndHandleServerUpgradeAsync(serverVersion).ConfigureAwait(false);
                }
            }
            catch (Exception exp)
            {
                logger.LogError(exp, "Header value : {version}", httpWebResponse?.Headers["x-aw-version"]);
            }
        }

        /// <summary>
        /// Returns an empty string when there is no HTTP response. When the x-aw-encrypt header has
        /// a non-empty first value, the body is decrypted by ICommandManager using the hmac string
        /// as the key. A decryption error reaches HmacHttpCallAsync's catch and becomes
        /// "HttpError".
        /// </summary>
        private async Task<string> GetProfileXmlAsync(string hmac, HttpWebResponse httpWebResponse)
        {
            var profileXml = string.Empty;
            if (httpWebResponse != null)
            {
                using (var reader = new StreamReader(httpWebResponse.GetResponseStream()))
                {
                    var responseContent = await reader.ReadToEndAsync().ConfigureAwait(false);

                    // GetValues returns null when the header is absent, and that selects the
                    // plain-text branch.
                    string[] values = httpWebResponse.Headers.GetValues("x-aw-encrypt");
                    if (values != null && !string.IsNullOrEmpty(values[0]))
                    {
                        logger.LogDebug("{result}", string.IsNullOrWhiteSpace(responseContent) ? "Encrypted command is empty" : "Command is encrypted");

                        profileXml = commandManager.GetCommandXml(responseContent, hmac);
                    }
                    else
                    {
                        profileXml = responseContent;
                    }
                }
            }

            return profileXml;
        }
    }

    /// <summary>
    /// Holds the settings parsed from the XML for WriteToRegistryAsync to write.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AgentSettings
    {
        public Settings[] Settings { get; set; }
    }

    /// <summary>
    /// One registry value: RegistryPath is the subkey under HKLM, Name is the value name, DataType
    /// "number" selects DWord, and Value holds the raw attribute text.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Settings
    {
        public string Name { get; set; }

        public string RegistryPath { get; set; }

        public string DataType { get; set; }

        public string Value { get; set; }
    }
}
