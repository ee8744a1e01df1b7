using Microsoft.UI.Xaml.Data;
using System;
using Windows.ApplicationModel.Resources;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors;

/// <summary>
/// Looks the value's text up as a string resource key. Text that is no key, such as a message
/// the view model already localized, is shown as it is.
/// </summary>
public class ResourceKeyToValueConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var key = value?.ToString();
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        try
        {
            var localized = ResourceLoader.GetForViewIndependentUse().GetString(key);
            return string.IsNullOrEmpty(localized) ? key : localized;
        }
        catch (Exception)
        {
            // Text that cannot be a resource name is refused by the loader.
            return key;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // Only supports one-way bindings.
        throw new NotSupportedException("ResourceKeyToValueConverter does not support ConvertBack.");
    }
}
