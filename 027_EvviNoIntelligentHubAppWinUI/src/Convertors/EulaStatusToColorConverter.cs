using Microsoft.UI.Xaml.Data;
using System;
using Windows.UI;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Converts EULA status from Extended API to the respective color.
    /// </summary>
    public class EulaStatusToColorConverter : IValueConverter
    {
        /// <summary>
        /// Converts EULA status from Extended API to the respective color.
        /// </summary>
        /// <param name="value">EULA status from Extended API.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">Conversion parameter.</param>
        /// <param name="language">Language for localization.</param>
        /// <returns>Color for the respective status.</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Returns a Color, not a Brush, so it suits bindings that target a Color property. The
            // RGB values match the red, green and neutral values in DeviceStatusToColorConverter,
            // with no dark-theme adjustment.
            if (value is string status)
            {
                // The match ignores case; any other status gets the neutral shade.
                return status.ToUpperInvariant() switch
                {
                    "PENDING" => Color.FromArgb(255, 245, 79, 71),
                    "ACCEPTED" => Color.FromArgb(255, 53, 134, 21),
                    _ => Color.FromArgb(255, 49, 67, 81),
                };
            }

            // Non-string values, including null, get the neutral shade.
            return Color.FromArgb(255, 49, 67, 81);
        }

        /// <summary>
        /// Converts (not supported).
        /// </summary>
        /// <param name="value">Color.</param>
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
