/*
 * Binding converter that cuts a bound sequence down to its first five items, returned as a new
 * list, or null when the value is not an IEnumerable<object>; converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors;

/// <summary>
/// Representing the app eula apps display (It returns 5 objects from the list)
/// </summary>
public class AppEulaTopFewEntitlementConverter : IValueConverter
{
    public object? Convert( object? value, Type targetType, object? parameter, string language )
    {
        if ( value is IEnumerable<object> enumerable )
        {
            // ToList materialises the items, so a shorter sequence yields all of them.
            return enumerable.Take( 5 ).ToList();
        }

        return null;
    }

    public object? ConvertBack( object? value, Type targetType, object? parameter, string language)
    {
        throw new NotImplementedException();
    }
}
