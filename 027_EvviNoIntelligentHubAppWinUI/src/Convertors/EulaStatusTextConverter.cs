using Microsoft.UI.Xaml.Data;
using System;
using Windows.ApplicationModel.Resources;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Converts EULA status from Extended API into user-friendly text.
    /// </summary>
    public class EulaStatusTextConverter : IValueConverter
    {
        /// <summary>
        /// Converts EULA status from Extended API into user-friendly text.
        /// </summary>
        /// <param name="value">EULA status from Extended API.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">Conversion parameter.</param>
        /// <param name="language">Language for localization.</param>
        /// <returns>User-friendly EULA status text.</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Non-string values, including null, are returned unchanged.
            if (value is string status)
            {
                // Get localized strings from resources
                var resourceLoader = ResourceLoader.GetForViewIndependentUse();
                // The match ignores case, so "pending", "Pending" and "PENDING" all map to the
                // same resource key.
                var key = status.ToUpperInvariant() switch
                {
                    "PENDING" => "PendingTermsOfUse",
                    "ACCEPTED" => "Accepted",
                    _ => null
                };

                // Unknown statuses skip the lookup and show the raw status text.
                if (key != null)
                {
                    var localized = resourceLoader.GetString(key);
                    // Falls back to the raw status when the resource key has no string or an empty
                    // one.
                    if (!string.IsNullOrEmpty(localized))
                    {
                        return localized;
                    }
                }

                // The original casing is kept in this fallback.
                return status;
            }

            // Only supports one-way bindings; nothing is converted back to a status.
            return value;
        }

        /// <summary>
        /// Converts (not supported).
        /// </summary>
        /// <param name="value">User-friendly EULA status text.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">Conversion parameter.</param>
        /// <param name="language">Language for localization.</param>
        /// <returns>Not supported.</returns>
        /// <exception cref="NotImplementedException">Conversion back is not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only supports one-way bindings.
            throw new NotImplementedException();
        }
    }
}
