using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors;

/// <summary>
/// True gives TrueBrush; false, null or any other value gives FalseBrush.
/// </summary>
public class BoolToBrushConverter : IValueConverter
{
    public Brush TrueBrush { get; set; }

    public Brush FalseBrush { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        return value is true ? TrueBrush : FalseBrush;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // Only supports one-way bindings.
        throw new NotSupportedException("BoolToBrushConverter does not support ConvertBack.");
    }
}
