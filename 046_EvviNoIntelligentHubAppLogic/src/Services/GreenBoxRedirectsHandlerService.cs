/*
 * Routes URIs coming from the GreenBox web view to actions such as launching URIs, apps or
 * downloaded files, navigating hub pages and sending messenger events. Routing uses two tables.
 * HandleGbRedirects matches gbCallBackRedirects by checking whether a key occurs anywhere in the
 * incoming URI. InvokeAction looks up callbackHandlers by exact action or code name. The notify
 * route reads the action query parameter and either handles it inline or dispatches into
 * callbackHandlers, so one URI can pass through both tables. AddCustomHandler and
 * AddGbRedirectHandler let callers add or replace entries at run time.
 */
using global::EvviNo.IntelligentHub.Modules.Infra.Contract.Entities.Resources;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    public class GreenBoxRedirectsHandlerService : IGreenBoxRedirectsHandlerService
    {
        /// <summary>
        /// Keys are action names or codes looked up exactly by InvokeAction. AddCustomHandler can
        /// overwrite any built-in entry.
        /// </summary>
        private readonly Dictionary<string, Action<string>> callbackHandlers = new Dictionary<string, Action<string>>();
        /// <summary>
        /// Keys are substrings of incoming URIs. HandleGbRedirects runs only the first entry, in
        /// dictionary enumeration order, whose key occurs in the URI.
        /// </summary>
        private readonly Dictionary<string, Action<string>> gbCallBackRedirects = new Dictionary<string, Action<string>>();

        public GreenBoxRedirectsHandlerService(ILogger<GreenBoxRedirectsHandlerService> logger,
                                               ILauncherService launcherService,
                                               IExperienceManager experienceManager,
                                               IBackgroundDownloaderService backgroundDownloaderService,
                                               IAttachmentService attachmentService,
                                               IMessenger messenger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(launcherService, nameof(launcherService));
            Validator.ValidateObject(experienceManager, nameof(experienceManager));
            Validator.ValidateObject(backgroundDownloaderService, nameof(backgroundDownloaderService));
            Validator.ValidateObject(attachmentService, nameof(attachmentService));
            Validator.ValidateObject(messenger, nameof(messenger));

            this.logger = logger;
            LauncherService = launcherService;
            ExperienceManager = experienceManager;
            BackgroundDownloaderService = backgroundDownloaderService;
            AttachmentService = attachmentService;
            Messenger = messenger;

            //Registration of Handlers for the Grren box url's
            gbCallBackRedirects.Add("awjade://notify", HandleNotify);
            // The async lambda is converted to an async void Action. The store launch therefore
            // runs on without being awaited, and its exceptions are handled inside
            // HandleMicrosoftStoreUrlDomainCallBack.
            gbCallBackRedirects.Add(MicrosoftStoreUrlDomain, async (x) => await HandleMicrosoftStoreUrlDomainCallBack(x));
            gbCallBackRedirects.Add("awjade://about", NoActionDefined);
            // This key is a bare parameter name, so any URI whose text contains nativeClientUri
            // anywhere is routed to OpenNativeClient.
            gbCallBackRedirects.Add("nativeClientUri", OpenNativeClient);
            gbCallBackRedirects.Add("awjade://logout", HandleLogout);

            // Handlers for the notify callbacks action
            callbackHandlers.Add("logout", HandleLogout);
            callbackHandlers.Add("uri", HandleNotify);
            // Reached from HandleOpenAction, which passes the extracted target URI rather than the
            // whole notify URI.
            callbackHandlers.Add("OPEN", OpenCallbackUri);
            callbackHandlers.Add("APP_DETAILS", NavigateToAppDetailPage);
            // As with the store redirect, this becomes an async void Action, so the download and
            // launch are not awaited by InvokeAction.
            callbackHandlers.Add("OPEN_ATTACHMENT", async (x) => await HandleOpenAttachmentCallback(x));
            callbackHandlers.Add("1", NoActionDefined);
            callbackHandlers.Add("2", NoActionDefined);
            callbackHandlers.Add("3", NoActionDefined);
            callbackHandlers.Add("LAUNCH_NATIVE_NOTIFICATION_TRAY", NoActionDefined);
            callbackHandlers.Add("0", NoActionDefined); // Compatibility
        }

        /// <summary>
        /// Matched as a substring, so it also fires when the domain appears in a path or query
        /// value of a longer URI.
        /// </summary>
        private string MicrosoftStoreUrlDomain => "apps.microsoft.com";

        private IBackgroundDownloaderService BackgroundDownloaderService { get; }

        private ILogger<GreenBoxRedirectsHandlerService> logger { get; }

        private ILauncherService LauncherService { get; }

        private IExperienceManager ExperienceManager { get; }

        private IAttachmentService AttachmentService { get; }

        private IMessenger Messenger { get; }

        public bool HandleGbRedirects(string uri)
        {
            logger.LogInformation("Custom Nav Url: {url}", uri);

            foreach (var handlers in gbCallBackRedirects.Where(handlers => uri.Contains(handlers.Key)))
            {
                // The key was just enumerated from this same dictionary, so the lookup finds it.
                // The return inside the loop stops after the first match.
                if (gbCallBackRedirects.TryGetValue(handlers.Key, out var action))
                {
                    action?.Invoke(uri);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds or overwrites an entry, so a later call with the same key replaces a built-in
        /// handler such as logout or OPEN.
        /// </summary>
        public void AddCustomHandler(string gbCallback, Action<string> action)
        {
            // For handling callAction actions
            if (callbackHandlers.ContainsKey(gbCallback))
            {
                callbackHandlers[gbCallback] = action;
            }
            else
            {
                callbackHandlers.Add(gbCallback, action);
            }
        }

        /// <summary>
        /// A new key here also takes part in the substring matching done for every incoming URI.
        /// </summary>
        public void AddGbRedirectHandler(string gbCallback, Action<string> action)
        {
            //For handling uri getting redirected directly to hub
            if (gbCallBackRedirects.ContainsKey(gbCallback))
            {
                gbCallBackRedirects[gbCallback] = action;
            }
            else
            {
                gbCallBackRedirects.Add(gbCallback, action);
            }
        }

        /// <summary>
        /// Builds launch details from the notify query values and launches them. A missing appType
        /// becomes an empty string, and missing uri or fallback values become empty strings. Parse
        /// and launch errors are logged and not rethrown.
        /// </summary>
        private async Task HandleRedirect(Dictionary<string, string> keyValues)
        {
            try
            {
                var appType = keyValues.TryGetValue("appType", out var value) ? value : string.Empty;
                var fallbackUrl = GetUrlFromKeyValues(appType, keyValues, "fallback");
                var appUrl = GetUrlFromKeyValues(appType, keyValues, "uri");

                var launchDetails = new AppLaunchDetails(appType, fallbackUrl, appUrl);

                logger.LogInformation("App Type:{appType}, Url:{url}, Fallback:{fallbackUrl}", appType, appUrl, fallbackUrl);

                await LaunchUriAsync(launchDetails, fallbackUrl);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(HandleRedirect));
            }
        }

        private string GetUrlFromKeyValues(string appType, Dictionary<string, string> keyValues, string key)
        {
            if (keyValues.TryGetValue(key, out string value))
            {
                return appType == "1" ? value : Uri.UnescapeDataString(value);
            }

            return string.Empty;
        }

        /// <summary>
        /// Chooses a launch path from the numeric type held in AppLaunchDetails. Other launches the
        /// app URI directly. WindowsClassic launches with a fallback URI and no application picker.
        /// Any other type checks installation first.
        /// </summary>
        private async Task LaunchUriAsync(AppLaunchDetails launchDetails, string fallbackUrl)
        {
            if (launchDetails.AppType == (int)DeviceAppType.Other)
            {
                await LauncherService.LaunchUriAsync(launchDetails.AppUrl);
            }
            else if (launchDetails.AppType == (int)DeviceAppType.WindowsClassic)
            {
                var launchOptions = new LaunchOptions
                {
                    DisplayApplicationPicker = false,
                    FallbackUri = new Uri(string.IsNullOrEmpty(fallbackUrl) ? "https://downloads.example/horizon-clients" : fallbackUrl),
                };
                await LauncherService.LaunchUriAsync(launchDetails.AppUrl, launchOptions);
            }
            else
            {
                // If the app is not installed and there is no fallback, a store page for the type
                // opens. If it is not installed and a fallback exists, the fallback opens. If it
                // is installed and the target holds .ica, that file is downloaded and opened.
                // Otherwise the app URI is launched.
                var isAppInstalled = await LauncherService.IsAppInstalled(launchDetails.AppType);

                if (!isAppInstalled && launchDetails.FallBackUrl == null)
                {
                    var storeUrl = GetStoreUrl(launchDetails.AppType);
                    await LauncherService.LaunchUriAsync(new Uri(storeUrl));
                }
                else if (!isAppInstalled && launchDetails.FallBackUrl != null)
                {
                    await LauncherService.LaunchUriAsync(launchDetails.FallBackUrl);
                }
                else if (launchDetails.AppUrl != null && launchDetails.AppUrl.ToString().ToLower().Contains(".ica"))
                {
                   await DownloadAndLaunchIcaFile(launchDetails.AppUrl);
                }
                else
                {
                    await LauncherService.LaunchUriAsync(launchDetails.AppUrl);
                }
            }
        }

        /// <summary>
        /// Unknown keys and null entries are ignored, so an unhandled action does nothing and
        /// raises no error.
        /// </summary>
        private void InvokeAction(string key, string url)
        {
            if (callbackHandlers.TryGetValue(key, out var action) && action != null)
            {
                action.Invoke(url);
            }
        }

        /// <summary>
        /// WindowsClassic gets its own store product page, and every other type falls through to
        /// the second one.
        /// </summary>
        private string GetStoreUrl(int appType)
        {
            if (appType == (int)DeviceAppType.WindowsClassic)
            {
                return "ms-windows-store://pdp/?PFN=EvteToInc.EvteToViewClient_23chmsjxv380w"; // Horizon Client (win10 app version)
            }

            return "ms-windows-store://pdp/?PFN=D50536CD.CitrixReceiver_hmf6bx7z76t54"; // CitrixReceiver
        }

        /// <summary>
        /// The file is saved under the name GetLastPart returns and opened only if the downloader
        /// reports success. A failed download stops here without logging.
        /// </summary>
        private async Task DownloadAndLaunchIcaFile(Uri appUri)
        {
            var fileName = appUri.GetLastPart();
            var isFileDownloaded = await BackgroundDownloaderService.DownloadFileAsync(appUri, fileName);

            if (isFileDownloaded)
            {
                await LauncherService.LaunchFileAsync(fileName);
            }
        }

        private void NoActionDefined(string url)
        {
            // No action so no logging is required
        }

        /// <summary>
        /// Reads the code query parameter and dispatches it through callbackHandlers with the full
        /// URI. A URI without a code does nothing. A malformed URI throws in the Uri constructor
        /// and is logged.
        /// </summary>
        private void HandleLogout(string url)
        {
            try
            {
                if (new Uri(url).DecodeQueryParameters().TryGetValue("code", out string code))
                {
                    InvokeAction(code, url);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(HandleLogout));
            }
        }

        /// <summary>
        /// Nothing awaits this method, so launch failures are caught here. A string that is not an
        /// absolute URI is only logged.
        /// </summary>
        private async void OpenCallbackUri(string launchUri)
        {
            if (Uri.TryCreate(launchUri, UriKind.Absolute, out var appUri))
            {
                try
                {
                    await LauncherService.LaunchUriAsync(appUri);
                    logger.LogInformation("OpenCallbackUri launched");
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, nameof(OpenCallbackUri));
                }
            }
            else
            {
                logger.LogInformation($"OpenCallbackUri : Invalid Uri passed");
            }
        }

        /// <summary>
        /// The query is parsed with its fragment kept. A missing name or url leaves null in its
        /// variable, because TryGetValue overwrites the empty-string default.
        /// </summary>
        private async Task HandleOpenAttachmentCallback(string attachmentQuery)
        {
            try
            {
                string attachmentName = string.Empty;
                string attachmentLink = string.Empty;
                var parameters = new Uri(attachmentQuery).DecodeQueryParameters(withoutFragment: false);
                parameters.TryGetValue("name", out attachmentName);
                parameters.TryGetValue("url", out attachmentLink);

                var downloadedPath = await AttachmentService.DownloadAttachment(attachmentName, attachmentLink, CancellationToken.None);
                if (!string.IsNullOrEmpty(downloadedPath))
                {
                    // Only the file-name part of the returned path is passed to
                    // LaunchAttachmentFile, not the full path.
                    var fileName = Path.GetFileName(downloadedPath);
                    await AttachmentService.LaunchAttachmentFile(fileName);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(HandleOpenAttachmentCallback));
            }
        }

        private async Task HandleMicrosoftStoreUrlDomainCallBack(string url)
        {
            // Eventhough the ms https url is able to launch from native msstore app, we need to convert and launch it as a protocol based uri so that
            // native ms store app shows a confirmation dialog before launching the app for the customer
            try
            {
                var urlSplit = url.Split('/');
                await LauncherService.LaunchUriAsync(new Uri($"ms-windows-store://pdp/?AppId={urlSplit[urlSplit.Length-1]}"));
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(HandleMicrosoftStoreUrlDomainCallBack));
                await LauncherService.LaunchUriAsync(new Uri(url));
            }
        }

        /// <summary>
        /// Notify callback has many actions it can invoke.
        /// </summary>
        /// <param name="url">Notify URL.</param>
        private async void HandleNotify(string url)
        {
            try
            {
                // Drops any text before the notify scheme so an embedded notify URI can be parsed.
                // Without that scheme, IndexOf returns -1, Substring throws and the error is
                // logged.
                var decodedUrl = url.Substring(url.IndexOf("awjade://notify"));
                var keyValues = new Uri(decodedUrl).DecodeQueryParameters(withoutFragment: false);

                // A notify URI without an action parameter is ignored silently.
                if (keyValues.TryGetValue("action", out var actionKey))
                {
                    switch (actionKey)
                    {
                        case "FAVORITE_SYNC_APP_ITEM":
                        case "FAVORITE_SYNC_FAVORITE_ITEM":
                            // No Action needed.
                            break;

                        case "OPEN":
                            // Passes the trimmed URI so HandleOpenAction reads the OPEN
                            // parameters, and uses OPEN as the handler key.
                            HandleOpenAction(new Uri(decodedUrl), actionKey);
                            break;

                        case "LAUNCH_NATIVE_NOTIFICATION_TRAY":
                            Messenger.Send(new ShowAppInstallEvent());
                            break;

                        case "GO_TO_APPS":
                            ExperienceManager.Navigate(HubExperiences.GbAppCatalogPage.Name);
                            break;

                        case "ABOUT":
                        case "OPEN_ATTACHMENT":
                        case "APP_DETAILS":
                            // These actions receive the original url with any prefix. APP_DETAILS
                            // trims it again itself, while ABOUT has no built-in entry in
                            // callbackHandlers and so does nothing unless one is added.
                            InvokeAction(actionKey, url);
                            break;

                        case "REDIRECT":
                            // Receives the query values already parsed here rather than re-reading
                            // the URI.
                            await HandleRedirect(keyValues).ConfigureAwait(false);
                            break;

                        default:
                            // The logout entry then dispatches on the URI's own code parameter.
                            InvokeAction("logout", url); // No proper data sent, so logout
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(HandleNotify));
            }
        }

        // For OPEN notify action, the Uri will be ending with /OPEN and following parameters will be received
        // URI content is needed.
        // type - The type of launch,
        // 0 = Default
        // 1 = Browser in App
        // 2 = Safari Tab
        // 3 = Chrome Tab
        // 4 = Resource ID
        // uri - The Encoded URI or an Encoded Resource ID
        // browser_mode - 1 - Launch in system browser, 0 - Launch in kiosk mode (doesn't have any significance)
        // ignored -  List of hostnames for which we need to ignore a launch (not relevant for HUB)
        // allowed - List of hostnames for which we need to allow a launch (not relevant for HUB)
        private void HandleOpenAction(Uri uri, string code)
        {
            // Uses the OPEN-specific parser instead of the DecodeQueryParameters call used by the
            // other handlers.
            var keyValuePairs = uri.ExtractOpenActionQueryParams();
            logger.LogInformation($"Uri: {{uri}}, Count of params: {{count}}, code: {{code}}", uri.OriginalString, keyValuePairs.Count, code);

            string url = null;

            //URI is always retrieved before URL unless for the content type AppPortalLink. For Appportal link, the URI value is a logging endpoint.
            if (keyValuePairs.TryGetValue("uri", out string uriValue) || keyValuePairs.TryGetValue("url", out url))
            {
                // Because || short-circuits, url is read only when uri is absent, so exactly one
                // of uriValue and url is non-null here.
                string uriOrUrl = uriValue ?? url;
                var type = uriValue != null ? "URI" : "URL";
                logger.LogInformation($"Action : OPEN, Launch {{type}} : {{uriOrUrl}}", type, uriOrUrl);

                // open_type = 4 means display resource
                if (keyValuePairs.TryGetValue("type", out var openType) && openType == "4")
                {
                    // Type 4 passes the value as the parser returned it. Any other or missing type
                    // is unescaped once more with UnescapeDataString before the handler gets it.
                    InvokeAction(code, uriOrUrl);
                }
                else
                {
                    InvokeAction(code, Uri.UnescapeDataString(uriOrUrl));
                }
            }
        }

        /// <summary>
        /// Trims the prefix the same way as HandleNotify but has no try block, so a malformed URI
        /// throws to HandleNotify's catch. A missing appId does nothing.
        /// </summary>
        private void NavigateToAppDetailPage(string url)
        {
            var decodedUrl = url.Substring(url.IndexOf("awjade://notify"));
            var keyValues = new Uri(decodedUrl).DecodeQueryParameters(withoutFragment: false);

            if (keyValues.TryGetValue("appId", out var appId))
            {
                var navigationParameters = new NavigationParameters();
                navigationParameters.Add("appId", appId);

                ExperienceManager.Navigate(HubExperiences.GbAppCatalogPage.Name, navigationParameters);
            }
        }

        /// <summary>
        /// Launches the URI held in the nativeClientUri query parameter, not the callback itself.
        /// An absolute callback without that parameter does nothing, and a bad inner URI throws and
        /// is logged.
        /// </summary>
        private async void OpenNativeClient(string callback)
        {
            try
            {
                if (Uri.TryCreate(callback, UriKind.Absolute, out var appUri))
                {
                    var queryValues = appUri.DecodeQueryParameters(withoutFragment: false);
                    if (queryValues.TryGetValue("nativeClientUri", out var mailToUrl))
                    {
                      var emailUri = new Uri(mailToUrl);
                      await LauncherService.LaunchUriAsync(emailUri);
                      logger.LogInformation("OpenNativeCient launched");
                    }
                }
                else
                {
                    logger.LogInformation($"OpenNativeMailCient : Invalid Uri");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(OpenNativeClient));
            }
        }
    }
}
