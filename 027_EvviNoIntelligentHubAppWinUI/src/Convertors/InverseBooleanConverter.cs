using Microsoft.UI.Xaml.Data;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors;

/// <summary>
/// Negates a bool both ways; anything that is not true, null included, converts to true.
/// </summary>
public class InverseBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        return !(value is true);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        return !(value is true);
    }
}
