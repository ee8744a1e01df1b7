using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors;

/// <summary>
/// Representing the app eula apps display without the objects list
/// (It returns only  +{count} Apps string)
/// </summary>
public class AppEulaEntitlementCountConverter : IValueConverter
{
    /// <summary>
    /// Pairs with the top-few converter that shows the first 5. With 7 items this returns "+2
    /// Apps", and with 5 or fewer it returns empty. Input that is not IEnumerable&lt;object&gt;
    /// also gives empty.
    /// </summary>
    public object Convert( object value, Type targetType, object parameter, string language)
    {
        if (value is IEnumerable<object> enumerable)
        {
            int difference = enumerable.Count() - 5;
            if(difference > 0)
            {
                return $"+{difference} Apps";
            }
        }
        return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
