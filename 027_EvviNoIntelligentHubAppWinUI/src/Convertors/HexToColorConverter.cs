using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Converts the hex value to color.
    /// </summary>
    [Microsoft.UI.Xaml.Data.Bindable]
    public class HexToColorConverter : IValueConverter
    {
        /// <summary>
        /// Convert the Hex(#FFFFFF) value to SolidColorBrush.
        /// </summary>
        /// <param name="value">Hex value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Application event.</param>
        /// <param name="language">Current language selected.</param>
        /// <returns>Returns the SolidColorBrush.</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Non-string values, including null, fall through to white.
            if (value is string)
            {
                // Both the value and the parameter may be empty. In that case a string parameter
                // is used as the hex text, and a SolidColorBrush parameter is returned as is.
                string hexValue = value as string;
                if (string.IsNullOrWhiteSpace(hexValue))
                {
                    // Fall back to value passed as a parameter.
                    if (parameter is string)
                    {
                        // A non-empty value always takes precedence over the parameter.
                        hexValue = parameter as string;
                    }

                    // Set the value passed as the parameter directly.
                    if (parameter is SolidColorBrush)
                    {
                        // This check comes after the string check, so a brush parameter is
                        // returned directly; the two cases cannot both apply because the parameter
                        // is either a string or a brush.
                        return parameter;
                    }
                }

                // If we have a hex value convert that to a color.
                if (!string.IsNullOrWhiteSpace(hexValue))
                {
                    // Every '#' is removed, not only a leading one.
                    hexValue = hexValue.Replace("#", string.Empty);
                    // Shorthand is expanded digit by digit, for example "F0A" becomes "FF00AA".
                    if (hexValue.Length == 3)
                    {
                        // Any other length goes straight to parsing. Inputs shorter than six
                        // characters throw, and anything after the first six characters, such as
                        // an alpha pair, is ignored.
                        hexValue = $"{hexValue[0]}{hexValue[0]}{hexValue[1]}{hexValue[1]}{hexValue[2]}{hexValue[2]}";
                    }

                    // Non-hex characters make these calls throw; there is no catch, so the
                    // exception reaches the binding.
                    byte mojR = System.Convert.ToByte(System.Convert.ToUInt32(hexValue.Substring(0, 2), 16));
                    byte mojG = System.Convert.ToByte(System.Convert.ToUInt32(hexValue.Substring(2, 2), 16));
                    byte mojB = System.Convert.ToByte(System.Convert.ToUInt32(hexValue.Substring(4, 2), 16));

                    // Alpha is always fully opaque.
                    return new SolidColorBrush(Windows.UI.Color.FromArgb(255, mojR, mojG, mojB));
                }
            }

            // Whitespace-only text with no usable parameter also ends up white.
            return new SolidColorBrush(Microsoft.UI.Colors.White);
        }

        /// <summary>
        /// Support two way at run time.
        /// </summary>
        /// <param name="value">Color value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Application event.</param>
        /// <param name="language">Current language selected.</param>
        /// <returns>Throws the exception.</returns>
        /// <exception cref="NotImplementedException">Not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only supports one-way bindings.
            throw new NotImplementedException();
        }
    }
}
