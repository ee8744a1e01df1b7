using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Utils;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Applies server-provided branding by writing colour and name keys into the settings cache and
    /// storing the logo as "logo.jpg" in local storage. Other code reads these keys back through
    /// GetColorResource and GetResourceValue, so the key names here must stay the same.
    /// </summary>
    public class BrandingService : IBrandingService
    {
        #region Variables

        public bool IsBrandingCustomized { get; set; } = false;

        public bool IsBrandingApplied { get; set; } = false;

        public bool IsThemeColorDark { get; set; } = false;

        private IAppSettings AppSettings { get; }

        private IBrandingApi BrandingApi { get; set; }

        private ISettingsCache SettingsCache { get; set; }

        private IMessenger Messenger { get; }

        private IHttpClientFactory HttpClientFactory { get; }

        private readonly ILogger<BrandingService> logger;

        private IStorageOperations StorageOperations { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="BrandingService" /> class.
        /// </summary>
        public BrandingService(ILogger<BrandingService> logger, IMessenger messenger, IStorageOperations storageOperations, ISettingsCache settingsCache, IHttpClientFactory httpClientFactory,
            IBrandingApi brandingApi, IAppSettings appSettings)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;

            Validator.ValidateObject(messenger, nameof(messenger));
            Messenger = messenger;

            Validator.ValidateObject(storageOperations, nameof(storageOperations));
            StorageOperations = storageOperations;

            Validator.ValidateObject(settingsCache, nameof(settingsCache));
            SettingsCache = settingsCache;

            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            HttpClientFactory = httpClientFactory;

            Validator.ValidateObject(brandingApi, nameof(brandingApi));
            BrandingApi = brandingApi;

            Validator.ValidateObject(appSettings, nameof(appSettings));
            AppSettings = appSettings;
        }

        #endregion

        /// <summary>
        /// Gets the branding asynchronous. based on enrollment user is authenticated or not 
        /// </summary>
        /// <returns>whether branding applied</returns>
        public async Task<bool> GetBrandingAsync()
        {
            // non enrolled user , will have Staging user as true
            if (AppSettings.IsDeviceEnrolled && !AppSettings.IsStagingUser)
            {
                // enrolled User
                return await GetTemplateBrandingAsync().ConfigureAwait(false);
            }
            else
            {
                // Guest users, staging users and devices that are not enrolled all use the
                // unauthenticated branding endpoint. Only enrolled users who are not staging users
                // use the authenticated template endpoint.
                return await GetNonTemplatedBrandingAsync().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Gets the color resource from settings cache defined in provisioning
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>color in color format</returns>
        public Color GetColorResource(string key)
        {
            try
            {
                // A missing key becomes an empty string, so FromHtml returns Color.Empty rather
                // than throwing. The catch covers failures from the cache or from parsing.
                return ColorTranslator.FromHtml(SettingsCache.Get<string>(key) ?? string.Empty);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetColorResource));
            }
            // Opaque white is the fallback whenever reading or converting the setting throws.
            return Color.FromArgb(255, 255, 255, 255);
        }
        /// <summary>
        /// Gets path of the image with customized file name
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>string path of the file</returns>
        public string GetImagePath(string key)
        {
            // For example, key "Logo" becomes "Logo.png". A copy in the application folder takes
            // precedence over the packaged asset.
            string fileName = GetImageFileName(key);
            string userSpecificPath = Path.Combine(AppSettings.ApplicationFilePath, fileName);
            if (File.Exists(userSpecificPath))
            {
                return userSpecificPath;
            }
            // This is a relative app asset path. It is returned even when no such packaged file
            // exists.
            return "/Assets/Branded/" + fileName;
        }

        /// <summary>
        /// Gets the shared setting value converted from the key provided
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>string</returns>
        public string GetResourceValue(string key)
        {
            return SettingsCache.Get<string>(key);
        }

        /// <summary>
        /// Downloads the branding.
        /// </summary>
        /// <param name="uri">The uri for download image.</param>
        /// <param name="fileName">Destination file name.</param>
        /// <returns>Whether downloaded, whether the file name changed, and the file path</returns>
        internal async Task<Tuple<bool,bool,string>> DownloadBranding(Uri uri, string fileName)
        {
            string destinationFilePath = null;
            string filePath = null;
            bool fileNameChanged = false;

            try
            {
                // Path.Combine throws on invalid path characters, so a bad name fails here before
                // any network call is made.
                destinationFilePath = Path.Combine(AppSettings.ApplicationFilePath, fileName);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(DownloadBranding));
                return new Tuple<bool, bool, string>(false, false, string.Empty);
            }

            try
            {
                using (HttpClient client = HttpClientFactory.CreateClient("GreenBox"))
                {
                    // The bytes are downloaded before the existence check, so the request is made
                    // even when the file is already present.
                    var data = await client.GetByteArrayAsync(uri);
                    // An existing file is never overwritten. Callers that need fresh content must
                    // delete the file first, as UpdateBrandingLogo does.
                    if (!File.Exists(destinationFilePath))
                    {
                        using (Stream fs = File.OpenWrite(destinationFilePath))
                        {
                            fs.Write(data, 0, data.Length);
                        }
                    }
                }
                filePath = destinationFilePath;
                // This compares the bare name with the combined path, so it is true whenever
                // ApplicationFilePath adds a directory.
                fileNameChanged = fileName != destinationFilePath;

                return new Tuple<bool, bool, string>(true, fileNameChanged, filePath);
            }
            catch (Exception ex)
            {
                // Removes a partly written or stale file so the logo check does not treat a broken
                // download as available. If the file existed before this call, it is deleted too.
                try { if (destinationFilePath != null) { File.Delete(destinationFilePath); } }
                catch (Exception e)
                {
                    logger.LogError(e, nameof(DownloadBranding));
                }
                logger.LogError(ex, nameof(DownloadBranding));
            }

            // On failure the flag and path are still at their initial values, so this returns
            // false, false and null.
            return new Tuple<bool, bool, string>(false, fileNameChanged, filePath);
        }

        /// <summary>
        /// Gets the image file name.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>string file name</returns>        
        private string GetImageFileName(string resource)
        {
            return resource + ".png";
        }

        /// <summary>
        /// Checks the if branding logo exists.
        /// </summary>
        /// <returns><c>true</c> if branding logo exists; otherwise, <c>false</c>.</returns>
        public async Task<bool> IsBrandingLogoAvailable()
        {
            // This name must match the one used by UpdateBrandingLogo and ReadBrandingData for the
            // logo check to be meaningful.
            return await StorageOperations.DoesFileExistInLocal("logo.jpg");
        }
        /// <summary>
        /// Gets the branding for guest user.
        /// </summary>
        /// <returns> returns <c>true</c> if branding is success </returns>
        public async Task<bool> GetNonTemplatedBrandingAsync()
        {
            try
            {
                logger.LogDebug("Non template branding invoked.");
                var httpResponse = await BrandingApi.GetBrandingAsync();
                return await ReadBrandingData(httpResponse);
            }
            catch (RefreshTokenInvalidGrantException ex)
            {
                logger.LogError(ex, "Error occurred in GetBranding");
                // An invalid refresh grant is reported to subscribers as a token failure instead
                // of being swallowed like other errors.
                Messenger.Send(new TokenRefreshFailedEvent(true));
                return false;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetBrandingAsync));
                return false;
            }
        }

        /// <summary>
        /// Gets the template branding for enrolled user
        /// </summary>
        /// <returns> returns <c>true</c> if branding is success </returns>
        public async Task<bool> GetTemplateBrandingAsync()
        {
            try
            {
                logger.LogDebug("Template branding invoked.");
                var httpResponse = await BrandingApi.GetBrandingAuthAsync();
                return await ReadBrandingData(httpResponse);
            }
            catch (RefreshTokenInvalidGrantException ex)
            {
                logger.LogError(ex, nameof(GetTemplateBrandingAsync));
                // This is the same token-failure signal as the guest path, so both branding routes
                // react to an expired session the same way.
                Messenger.Send(new TokenRefreshFailedEvent(true));
                return false;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetTemplateBrandingAsync));
                return false;
            }
        }
        /// <summary>
        /// Reads the branding data from the response.
        /// </summary>
        /// <param name="httpResponse">HTTP response for branding service.</param>
        /// <returns>
        /// <c>true</c> if branding as been updated else <c>false</c>
        /// </returns>
        private async Task<bool> ReadBrandingData(HttpResponseMessage httpResponse)
        {
            bool brandingUpdate = false;
            // A null or unsuccessful response skips all updates. It still falls through to send
            // ApplyBrandingEvent and returns false.
            if (httpResponse?.IsSuccessStatusCode ?? false)
            {
                string json = await httpResponse.Content.ReadAsStringAsync() ?? string.Empty;
                // A "null" body deserializes to null, and the default resource then gives
                // Customized false, which is handled as non-customized branding.
                BrandingResource branding = JsonConvert.DeserializeObject<BrandingResource>(json) ??
                                            new BrandingResource();

                IsBrandingApplied = true;
                IsBrandingCustomized = branding.Customized;

                // The theme is sampled once here, and every update helper below reads this value.
                // This line must therefore come before them.
                IsThemeColorDark = Helper.IsCurrentThemeDark();

                // Any previously downloaded logo is removed so a past customized logo does not
                // remain.
                if (!branding.Customized)
                {
                    // not customized
                    await StorageOperations.DeleteFileFromLocal("logo.jpg").ConfigureAwait(false);

                    // In the dark theme, fixed dark defaults are written and the event is sent
                    // here. In the light theme the colours are removed and the event at the end is
                    // sent.
                    if (IsThemeColorDark)
                    {
                        SettingsCache.Set("NavBackgroundColor", "#141414");
                        SettingsCache.Set("BackgroundColor", "#141414");
                        SettingsCache.Set("NavForegroundColor", "#FFFFFF");
                        SettingsCache.Set("InteractiveColor", "#8992FE");
                        Messenger.Send(new ApplyBrandingEvent(false));
                        brandingUpdate = true;
                        return brandingUpdate;
                    }

                    SettingsCache.Delete("NavBackgroundColor");
                    SettingsCache.Delete("BackgroundColor");
                    SettingsCache.Delete("NavForegroundColor");
                    SettingsCache.Delete("InteractiveColor");
                    brandingUpdate = true;
                }
                else
                {
                    // Update Logo 
                    brandingUpdate |= await UpdateBrandingLogo(branding.CompanyLogo, branding.DarkModeBranding);
                    // Update Navigation Bar
                    brandingUpdate |= UpdateNavigationBar(branding.NavigationBar, branding.DarkModeBranding);
                    // Update Body
                    brandingUpdate |= UpdateBodySettings(branding.Body, branding.DarkModeBranding);
                    // Update Tab
                    brandingUpdate |= UpdateBrowserTabBar(branding.BrowserTabBar);
                }
            }
            // The event carries whether a logo file is actually present, which may differ from
            // whether a logo download was attempted.
            Messenger.Send(new ApplyBrandingEvent(await IsBrandingLogoAvailable()));
            return brandingUpdate;
        }

        /// <summary>
        /// Updates the branding logo.
        /// </summary>
        /// <param name="companyLogo">URL of the company logo.</param>
        /// <param name="darkModeBranding">
        /// dark mode branding which holds url of the dark mode logo
        /// </param>
        /// <returns>
        /// true if branding has been updated else false
        /// </returns>
        private async Task<bool> UpdateBrandingLogo(string companyLogo, DarkModeBranding darkModeBranding)
        {
            // An empty dark-mode logo falls back to the normal logo. darkModeBranding must not be
            // null.
            string darkModeLogoUrl = !string.IsNullOrEmpty(darkModeBranding.CompanyLogo) ? darkModeBranding.CompanyLogo : companyLogo;
            var companyLogoForTheme = IsThemeColorDark ? darkModeLogoUrl : companyLogo;
            // set the logo for theme
            if (!string.IsNullOrEmpty(companyLogoForTheme))
            {
                await StorageOperations.DeleteFileFromLocal("logo.jpg").ConfigureAwait(false);
                // The download result is ignored, so this returns true even when the logo failed
                // to download.
                await DownloadBranding(new Uri(companyLogoForTheme), "logo.jpg").ConfigureAwait(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the navigation bar settings.
        /// </summary>
        /// <param name="navigationBar">The navigation bar settings</param>
        /// <param name="darkModeBranding">
        /// dark mode branding which holds dark mode navigation bar settings
        /// </param>
        /// <returns>
        /// <c>true</c> if branding has been updated else <c>false</c>
        /// </returns>
        private bool UpdateNavigationBar(NavigationBar navigationBar, DarkModeBranding darkModeBranding)
        {
            if (navigationBar != null)
            {
                // darkModeBranding must not be null when the theme is dark. Its colours replace
                // the navigation bar colours entirely.
                SettingsCache.Set("NavBackgroundColor", IsThemeColorDark ? darkModeBranding.BackgroundColor : navigationBar.BackgroundColor);
                SettingsCache.Set("NavForegroundColor", IsThemeColorDark ? darkModeBranding.TypeAndIconColor : navigationBar.TypeAndIconColor);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the body settings.
        /// </summary>
        /// <param name="body">The body settings</param>
        /// <param name="darkModeBranding">
        /// dark mode branding which holds dark mode bodysettings
        /// </param>
        /// <returns>
        /// <c>true</c> if branding has been updated else <c>false</c>
        /// </returns>
        internal bool UpdateBodySettings(Body body, DarkModeBranding darkModeBranding)
        {
            if (body != null)
            {
                // The dark body background is fixed rather than taken from darkModeBranding. It
                // matches the non-customized dark default.
                SettingsCache.Set("BackgroundColor", IsThemeColorDark ? "#141414" : body.BackgroundColor);
                SettingsCache.Set("InteractiveColor", IsThemeColorDark ? darkModeBranding.InteractiveColor : body.InteractiveColor);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the browser tab bar settings.
        /// </summary>
        /// <param name="browserTabBar">The browser tab bar settings</param>
        /// <returns>
        /// <c>true</c> if branding has been updated else <c>false</c>
        /// </returns>
        private bool UpdateBrowserTabBar(BrowserTabBar browserTabBar)
        {
            if (browserTabBar != null)
            {
                // Null names are written as they are. Absent tab bar data leaves earlier values in
                // place.
                SettingsCache.Set("companyName", browserTabBar.CompanyName);
                SettingsCache.Set("productName", browserTabBar.ProductName);
                return true;
            }
            return false;
        }
    }
}
