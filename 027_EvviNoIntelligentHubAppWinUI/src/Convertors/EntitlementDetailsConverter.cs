using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;
using Windows.ApplicationModel.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Formats an entitlement as size, localized unit and version, for example "12.50 MB | V 1.2".
    /// </summary>
    public class EntitlementDetailsConverter : IValueConverter
    {
        /// <summary>
        /// Convert the size and version of the entitlement.
        /// </summary>
        /// <remarks>
        /// The Size in bytes is received from the data source and should be displayed as
        /// either MB or GB depending on the value.
        /// </remarks>
        /// <param name="value">The value (data) itself.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">.</param>
        /// <param name="language">Language for localization.</param>
        /// <returns>returns the size and version text.</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Any value that is not an EntitlementWeb yields an empty string, so the text element
            // shows nothing.
            if (value is EntitlementWeb entitlement)
            {
                // If there is no size, return empty string.
                if (entitlement.size <= 0)
                {
                    return string.Empty;
                }

                // Item1 is the scaled amount and Item2 the unit name, which must match an
                // AppSizeUnit member.
                Tuple<float, string> sizeConversion = entitlement.size.GetAppSize();
                // If the unit name does not parse, the result is ignored and the enum's default
                // member is used, so the label silently takes that unit.
                Enum.TryParse(sizeConversion.Item2, out AppSizeUnit appSizeUnit);

                // The unit's enum name doubles as the resource key for its localized label. "0.00"
                // always gives two decimals, for example 1.5 becomes "1.50".
                return $"{sizeConversion.Item1.ToString("0.00")} " +
                       $"{ResourceLoader.GetForViewIndependentUse().GetString(appSizeUnit.ToString())}" +
                       $" | V {entitlement.version}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Right to left conversion.
        /// </summary>
        /// <param name="value">The input.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">.</param>
        /// <param name="language">Language for localization.</param>
        /// <returns>Sets the object.</returns>
        /// <exception cref="NotImplementedException">Conversion back not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only supports one-way bindings.
            throw new NotImplementedException();
        }
    }
}
