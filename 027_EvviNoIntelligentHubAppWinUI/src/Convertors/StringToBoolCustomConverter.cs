/*
 * Returns true when the value's string form is non-empty, so null gives false while whitespace or
 * the number 0, whose text is "0", gives true.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class StringToBoolCustomConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
