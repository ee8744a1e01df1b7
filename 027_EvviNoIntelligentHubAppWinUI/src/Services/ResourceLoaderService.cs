using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Windows.ApplicationModel.Resources;
using Windows.Globalization;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// Reads the app package's string resources. Keys take the "Name/Property" form the resource
    /// files use, e.g. "Okay/Content"; a key that is not found reads as an empty string.
    /// </summary>
    public class ResourceLoaderService : IResourceLoader
    {
        private ResourceLoader loader = ResourceLoader.GetForViewIndependentUse();

        public string CurrentLanguage
        {
            get => string.IsNullOrEmpty(ApplicationLanguages.PrimaryLanguageOverride) ? ApplicationLanguages.Languages.FirstOrDefault() : ApplicationLanguages.PrimaryLanguageOverride;
            set => SetLocale(value);
        }

        public IReadOnlyList<string> SupportedLanguages => ApplicationLanguages.ManifestLanguages.ToList();

        public string GetString(string key)
        {
            return loader.GetString(key);
        }

        public string GetLocalizedString(string key, string fallback = null)
        {
            return TryGetLocalizedString(key, out var value) ? value : fallback;
        }

        public string GetLocalizedString(Uri uri, string fallback = null)
        {
            try
            {
                var value = loader.GetStringForUri(uri);
                return string.IsNullOrEmpty(value) ? fallback : value;
            }
            catch (Exception)
            {
                // GetStringForUri throws for a resource the package does not hold.
                return fallback;
            }
        }

        public bool TryGetLocalizedString(string key, out string value)
        {
            value = string.IsNullOrEmpty(key) ? string.Empty : loader.GetString(key);
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// A culture the package has no resources for falls back to a supported language of the
        /// same neutral culture, e.g. "fr-CA" to "fr-FR"; with none, the locale is left as it is.
        /// </summary>
        public void SetLocale(string language)
        {
            SetLocale(new CultureInfo(language));
        }

        public void SetLocale(CultureInfo culture)
        {
            var language = SupportedLanguages.FirstOrDefault(l => string.Equals(l, culture.Name, StringComparison.OrdinalIgnoreCase))
                ?? SupportedLanguages.FirstOrDefault(l => string.Equals(new CultureInfo(l).TwoLetterISOLanguageName, culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase));
            if (language == null)
            {
                return;
            }

            ApplicationLanguages.PrimaryLanguageOverride = language;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = new CultureInfo(language);
            // A new loader picks up the override; the one held so far keeps the old language.
            loader = ResourceLoader.GetForViewIndependentUse();
        }
    }
}
