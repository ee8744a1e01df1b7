using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Resources
{
    /// <summary>
    /// Defines functionality related to loading resources and obtaining their values by key
    /// </summary>
    public interface IResourceLoader
    {
        /// <summary>
        /// Culture identifier in use. It is expected to be one of SupportedLanguages, or SetLocale
        /// should be used instead.
        /// </summary>
        string CurrentLanguage { get; set; }
        /// <summary>
        /// Returns all the language culture identifiers that the user may select from for overrideable resources
        /// </summary>
        IReadOnlyList<string> SupportedLanguages { get; }

        /// <summary>
        /// Gets the value of the specified resource key for the active resource language.
        /// The optional fallback is used when the key is not found in the resources.
        /// Returns provided fallback if key is not found.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="fallback"></param>
        /// <returns></returns>
        string GetLocalizedString(string key, string fallback = null);

        /// <summary>
        /// Gets the value of the specified resource key for the active resource language.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="fallback"></param>
        /// <returns></returns>
        string GetLocalizedString(Uri uri, string fallback = null);

        /// <summary>
        /// Gets the value of the specified resource key for the active resource language.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetString(string key);

        /// <summary>
        /// Attempts to obtain the localized string value by key. Will return false if the key isn't found.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        bool TryGetLocalizedString(string key, out string value);

        /// <summary>
        /// Set Locale
        /// </summary>
        /// <param name="language"></param>
        void SetLocale(string language);
        /// <summary>
        /// Set Locale
        /// </summary>
        /// <param name="culture"></param>
        void SetLocale(CultureInfo culture);
    }
}
