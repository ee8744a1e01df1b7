/*
 * Shows an element only when the bound value is non-null, so empty strings and zero still count as
 * visible.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors;

public class NullToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        return value == null ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // One-way only; a two-way binding throws here.
        throw new System.NotSupportedException("NullToVisibilityConverter does not support ConvertBack.");
    }
}
