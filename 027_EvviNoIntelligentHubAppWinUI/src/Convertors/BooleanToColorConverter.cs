/*
 * Maps a bool to one of two fixed opaque colors, the first for true and the second for false. A
 * null value makes the unboxing cast throw NullReferenceException, and any other non-bool value
 * makes it throw InvalidCastException.
 */
using System;
using Windows.UI;
using Microsoft.UI.Xaml.Data;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public sealed class BooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return (bool)value ? Color.FromArgb(255, 53, 134, 21) : Color.FromArgb(255, 245, 79, 71);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return (bool)value;
        }
    }
}
