/*
 * Shows text only when the bound string is non-null and non-empty.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Convert when actual text should be visible or hidden
    /// </summary>
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, string language)
        {
            // The value must be a string or null; null and the empty string both collapse, and
            // whitespace-only text stays visible.
            return string.IsNullOrEmpty((string)value) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
