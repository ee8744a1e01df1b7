/*
 * Formats a badge count. A parseable non-negative integer up to 99 comes back as a uint, larger
 * counts come back as the text "99+", and null, negative or non-numeric input comes back as 0.
 */
using System;
using Microsoft.UI.Xaml.Data;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class BadgeCountDisplayFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var itemsCount = 0u;
            if (value != null && uint.TryParse(value.ToString(), out itemsCount))
            {
                if (itemsCount > 99)
                {
                    return "99+";
                }

                return itemsCount;
            }

            return itemsCount;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Passes the value back unchanged.
            return value;
        }
    }
}
