/*
 * HTTP client facade for the agent. It owns one HttpClient that gets a version header and a
 * User-Agent at construction, and it keeps a list of interceptors. Each public Get, Post, Put or
 * Head call becomes a fresh RestRequestBuilder, which receives that client, the interceptor list,
 * the URI, optional extra headers, an optional error handler and the body wrapped in the matching
 * HttpContent type. The version string is computed once per process: the installer's
 * DisplayVersion from the uninstall registry entries, else the executing assembly's version, else
 * a fixed fallback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common.Serializer;

namespace EvviNo.Hub.Win32Agent.Common.Rest
{
    /// <summary>
    /// Disposing disposes the HttpClient, including one passed in by the caller, so a client that
    /// other code still uses should not be handed over.
    /// </summary>
    public class RestClient : IRestClient, IDisposable
    {
        /// <summary>
        /// Searched first for the installer's uninstall entry; the Wow6432Node key below is tried
        /// only when this one yields nothing.
        /// </summary>
        private const string Uninstall32RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private const string Uninstall64RegistryKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Uninstall-entry value that is read as the version once the entry's DisplayName matches.
        /// </summary>
        private const string ApplicationVersion = "DisplayVersion";

        private const string ApplicationName = "DisplayName";

        private const string ValneRiaClientVersionHeaderKey = "aw-agent-client-version";

        private const string UserAgentHeaderKey = "User-Agent";

        /// <summary>
        /// RemoveInterceptor replaces this list rather than mutating it, so builders created
        /// earlier keep the list they were handed.
        /// </summary>
        private List<IRestInterceptor> restInterceptors;
        /// <summary>
        /// Guards Dispose(bool) so that a second call does nothing.
        /// </summary>
        private bool disposed = false;

        public RestClient(HttpClient httpClient = null)
        {
            // With no client supplied a new one is created, and either way this instance then owns
            // it.
            HttpClient = httpClient != null ? httpClient : new HttpClient();
            restInterceptors = new List<IRestInterceptor>();

            // Default headers go on every request sent through this client, including requests
            // made directly through the HttpClient property.
            this.HttpClient.DefaultRequestHeaders.TryAddWithoutValidation(
                ValneRiaClientVersionHeaderKey,
                AgentVersion);
            this.HttpClient.DefaultRequestHeaders.TryAddWithoutValidation(
                UserAgentHeaderKey,
                UserAgent);
        }

        /// <summary>
        /// Static initializers run in textual order, so AgentVersion is set before UserAgent below
        /// reads it; swapping the two would leave UserAgent with an empty version.
        /// </summary>
        public static string AgentVersion { get; } = GetAgentVersion();

        public static string UserAgent { get; } = $"LanvarenWindowsHubAgent/{AgentVersion}";

        public HttpClient HttpClient { get; }

        /// <summary>
        /// The finalizer passes false, so only the flag is set and the HttpClient is not touched
        /// from the finalizer thread.
        /// </summary>
        ~RestClient()
        {
            Dispose(false);
        }

        private static string GetAgentVersion()
        {
            string version;
            try
            {
                version = GetWin32ApplicationVersion("EvviNo Intelligent Hub Installer");
                if (string.IsNullOrWhiteSpace(version))
                {
                    version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogWarning("Error occured while fetching the version. Defaulting to 21.1.0.0 {Message}, {StackTrace}", ex.Message, ex.StackTrace);
                version = "21.1.0.0";
            }

            return version;
        }

        public void Dispose()
        {
            Dispose(true);
            // An explicit dispose leaves nothing for the finalizer, so the finalizer is
            // suppressed.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                HttpClient.Dispose();
            }

            disposed = true;
        }

        /// <summary>
        /// Interceptors run in insertion order for requests and for responses; adding the same one
        /// twice makes it run twice.
        /// </summary>
        public IRestClient AddInterceptor(IRestInterceptor restInterceptor)
        {
            restInterceptors.Add(restInterceptor);
            return this;
        }

        public IRestClient RemoveInterceptor(IRestInterceptor restInterceptor)
        {
            // Removal matches by runtime type, not by reference, so every interceptor of that type
            // is removed, including other instances.
            restInterceptors = restInterceptors.Where(i => i.GetType() != restInterceptor.GetType()).ToList();
            return this;
        }

        public void SetTimeout(TimeSpan timeSpan)
        {
            // HttpClient rejects a Timeout change once it has sent its first request, so this must
            // be set before any call.
            HttpClient.Timeout = timeSpan;
        }

        /// <summary>
        /// All public overloads forward to the private ones with the current interceptor list, and
        /// the default authentication level is Device.
        /// </summary>
        public Task<HttpResponseMessage> GetAsync(string requestUri, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            return GetAsync(requestUri, restInterceptors, authenticationLevel, errorHandler, headers);
        }

        public Task<HttpResponseMessage> PostAsJsonAsync(string requestUri, object body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            return PostAsync(requestUri, new JsonContent(new JsonSerializer(), body), restInterceptors, authenticationLevel, errorHandler, headers);
        }

        public Task<HttpResponseMessage> PostAsXmlAsync(string requestUri, string body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            return PostAsync(requestUri, new XmlContent(body), restInterceptors, authenticationLevel, errorHandler, headers);
        }

        public Task<HttpResponseMessage> PostAsync(string requestUri, string body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            // StringContent with no media type given, so the body goes as text/plain in UTF-8.
            return PostAsync(requestUri, new StringContent(body), restInterceptors, authenticationLevel, errorHandler, headers);
        }

        public Task<HttpResponseMessage> PostAsFormUrlAsync(string requestUri, Dictionary<string, string> body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            // Form content encodes the keys and values as application/x-www-form-urlencoded.
            return PostAsync(requestUri, new FormUrlEncodedContent(body), restInterceptors, authenticationLevel, errorHandler, headers);
        }

        public Task<HttpResponseMessage> PostAsByteArrayAsync(string requestUri, byte[] body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            // The builder later labels plain ByteArrayContent as application/octet-stream.
            return PostAsync(requestUri, new ByteArrayContent(body), restInterceptors, authenticationLevel, errorHandler, headers);
        }

        public Task<HttpResponseMessage> PutAsByteArrayAsync(string requestUri, byte[] body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            return PutAsync(requestUri, new ByteArrayContent(body), restInterceptors, authenticationLevel, errorHandler, headers);
        }

        /// <summary>
        /// Each file becomes a part named "file" that carries its file name, and its stream stays
        /// open until the multipart content is disposed.
        /// </summary>
        public Task<HttpResponseMessage> PostAsFilesAsync(string requestUri, IEnumerable<string> files, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            var multiPart = new MultipartFormDataContent();
            try
            {
                foreach (var file in files)
                {
                    // FileShare.ReadWrite lets the file be read while another process still has it
                    // open for writing.
                    var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    var fileName = Path.GetFileName(file);
                    multiPart.Add(new StreamContent(stream), "file", fileName);
                }
            }
            catch
            {
                // If any file fails to open, the content built so far is disposed, which closes
                // the streams already opened, and the error propagates before any request is sent.
                multiPart.Dispose();
                throw;
            }

            return PostAsync(requestUri, multiPart, restInterceptors, authenticationLevel, errorHandler, headers);
        }

        public Task<HttpResponseMessage> PutAsJsonAsync(string requestUri, object body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            return PutAsync(requestUri, new JsonContent(new JsonSerializer(), body), restInterceptors, authenticationLevel, errorHandler, headers);
        }

        public Task<HttpResponseMessage> HeadAsync(string requestUri, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            // A HEAD request carries no body, no extra headers and no error handler.
            return new RestRequestBuilder(HttpClient, restInterceptors)
                .AddMethod(HttpMethod.Head)
                .AddRequestUri(requestUri)
                .SendAsync(authenticationLevel);
        }

        public Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            return PostAsync(requestUri, body, restInterceptors, authenticationLevel, errorHandler, headers);
        }

        public Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
        {
            return PutAsync(requestUri, body, restInterceptors, authenticationLevel, errorHandler, headers);
        }

        /// <summary>
        /// Returns the DisplayVersion of the first uninstall entry whose DisplayName equals the
        /// given name, trying the second key only when the first gives an empty result. Any
        /// exception is logged and becomes an empty string.
        /// </summary>
        private static string GetWin32ApplicationVersion(string applicationDisplayName)
        {
            try
            {
                var settingValue = String.Empty;

                settingValue = GetSettingValueFromRegistry(
                    Uninstall32RegistryKey,
                    ApplicationName,
                    applicationDisplayName,
                    ApplicationVersion,
                    settingValue);

                if (String.IsNullOrEmpty(settingValue))
                {
                    settingValue = GetSettingValueFromRegistry(
                        Uninstall64RegistryKey,
                        ApplicationName,
                        applicationDisplayName,
                        ApplicationVersion,
                        settingValue);
                }

                return settingValue;
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception");
                return String.Empty;
            }
        }

        /// <summary>
        /// Scans the subkeys of HKLM\registryKey and returns the settingName value of the first
        /// subkey whose referenceSettingName value equals referenceSettingValue. With no match, or
        /// with no such key, the passed-in settingValue comes back unchanged.
        /// </summary>
        private static string GetSettingValueFromRegistry(string registryKey, string referenceSettingName, string referenceSettingValue, string settingName, string settingValue)
        {
            // Every argument except settingValue must be non-empty, and each failure logs and
            // throws ArgumentNullException, even when the value is an empty string rather than
            // null.
            if (String.IsNullOrEmpty(registryKey))
            {
                Log.Logger.LogError("registryKey is empty");
                throw new ArgumentNullException(nameof(registryKey));
            }
            else if (String.IsNullOrEmpty(referenceSettingName))
            {
                Log.Logger.LogError("referenceSettingName is empty");
                throw new ArgumentNullException(nameof(referenceSettingName));
            }
            else if (String.IsNullOrEmpty(referenceSettingValue))
            {
                Log.Logger.LogError("referenceSettingValue is empty");
                throw new ArgumentNullException(nameof(referenceSettingValue));
            }
            else if (String.IsNullOrEmpty(settingName))
            {
                Log.Logger.LogError("settingName is empty");
                throw new ArgumentNullException(nameof(settingName));
            }
            else
            {
                using (RegistryKey installedVersions = Registry.LocalMachine.OpenSubKey(registryKey))
                {
                    if (installedVersions != null)
                    {
                        string[] productKeyNames = installedVersions.GetSubKeyNames();
                        foreach (string productKeyName in productKeyNames)
                        {
                            using (RegistryKey productKey = installedVersions.OpenSubKey(productKeyName))
                            {
                                // Equals on the stored object compares strings case-sensitively,
                                // so a differently cased name or a non-string value never matches.
                                if (productKey != null && IsNotNullOrEmpty(productKey.GetValue(referenceSettingName))
                                    && productKey.GetValue(referenceSettingName).Equals(referenceSettingValue))
                                {
                                    // A matching entry that has no version value throws here, and
                                    // GetWin32ApplicationVersion catches that and returns an empty
                                    // string.
                                    settingValue = productKey.GetValue(settingName).ToString();
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return settingValue;
        }

        /// <summary>
        /// False for null, empty or whitespace-only strings and true for any other object: "  "
        /// gives false, while a DWORD 0 gives true.
        /// </summary>
        private static bool IsNotNullOrEmpty(object inputVal)
        {
            if ((inputVal == null) || inputVal.Equals(string.Empty))
            {
                return false;
            }

            if ((inputVal is string inputString) && string.IsNullOrWhiteSpace(inputString))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The private senders share one shape: a new RestRequestBuilder per call, so no request
        /// state carries over between calls.
        /// </summary>
        private Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content, List<IRestInterceptor> interceptors, AuthenticationLevel authenticationLevel, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null)
        {
            return new RestRequestBuilder(HttpClient, interceptors)
                .AddMethod(HttpMethod.Put)
                .AddRequestUri(requestUri)
                .AddRequestHeaders(headers)
                .AddErrorHandler(errorHandler)
                .AddContent(content)
                .SendAsync(authenticationLevel);
        }

        private Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, List<IRestInterceptor> interceptors, AuthenticationLevel authenticationLevel, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null)
        {
            return new RestRequestBuilder(HttpClient, interceptors)
                .AddMethod(HttpMethod.Post)
                .AddRequestUri(requestUri)
                .AddRequestHeaders(headers)
                .AddErrorHandler(errorHandler)
                .AddContent(content)
                .SendAsync(authenticationLevel);
        }

        private Task<HttpResponseMessage> GetAsync(string requestUri, List<IRestInterceptor> interceptors, AuthenticationLevel authenticationLevel, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null)
        {
            return new RestRequestBuilder(HttpClient, interceptors)
                .AddMethod(HttpMethod.Get)
                .AddRequestUri(requestUri)
                .AddRequestHeaders(headers)
                .AddErrorHandler(errorHandler)
                .SendAsync(authenticationLevel);
        }
    }
}
